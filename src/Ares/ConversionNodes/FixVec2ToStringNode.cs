/*
 * Turns a FixVec2 input into text on the string output using FixVec2's own ToString formatting. A
 * request for any port name other than "output" gets an empty string.
 */
using FixedPointy;
using XNode;
using UnityEngine;

namespace LansaLix.Ares.ConversionNodes
{
    [NodeTint("#3300A0")]
    public class FixVec2ToStringNode : ActionNodeBase, IActionNodeString
    {
        [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override), SerializeField]
        private PortFixVec2 input = new PortFixVec2();

        [Output(backingValue = ShowBackingValue.Never, connectionType = ConnectionType.Multiple), SerializeField]
        private PortString output = new PortString();

        public override string GetDescription()
        {
            return $"Converts a FixVec2 into a string.";
        }

        public string GetString(string portName, ActionNodeMethodParameters methodParams)
        {
            if (portName != "output")
            {
                // An empty string means the caller asked for a port this node does not have.
                return string.Empty;
            }

            FixVec2 value = GetPortFixVec2("input", methodParams);

            return value.ToString();
        }
    }
}
