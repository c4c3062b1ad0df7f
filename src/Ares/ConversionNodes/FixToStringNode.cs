/*
 * Turns a fixed-point Fix input into text on the string output using Fix's own ToString
 * formatting. A request for any port name other than "output" gets an empty string.
 */
using FixedPointy;
using XNode;
using UnityEngine;
 
namespace LansaLix.Ares.ConversionNodes
{
    [NodeTint("#3300A0")]
    public class FixToStringNode : ActionNodeBase, IActionNodeString
    {
        [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override), SerializeField]
        private PortFix input = new PortFix();

        [Output(backingValue = ShowBackingValue.Never, connectionType = ConnectionType.Multiple), SerializeField]
        private PortString output = new PortString();

        public override string GetDescription()
        {
            return $"Converts a Fix point value into a string.";
        }

        public string GetString(string portName, ActionNodeMethodParameters methodParams)
        {
            if (portName != "output")
            {
                // An empty string means the caller asked for a port this node does not have.
                return string.Empty;
            }

            Fix value = GetPortFix("input", methodParams);

            return value.ToString();
        }
    }
}
