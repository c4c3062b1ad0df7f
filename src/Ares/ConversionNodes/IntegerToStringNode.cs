/*
 * Turns an integer input into text on the string output with int.ToString. Any port name other
 * than "output" gives an empty string.
 */
using XNode;
using UnityEngine;

namespace LansaLix.Ares.ConversionNodes
{
    [NodeTint("#3300A0")]
    public class IntegerToStringNode : ActionNodeBase, IActionNodeString
    {
        [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override), SerializeField]
        private PortInteger input = new PortInteger();

        [Output(backingValue = ShowBackingValue.Never, connectionType = ConnectionType.Multiple), SerializeField]
        private PortString output = new PortString();

        public override string GetDescription()
        {
            return $"Converts an integer into a string.";
        }

        public string GetString(string portName, ActionNodeMethodParameters methodParams)
        {
            if (portName != "output")
            {
                return string.Empty;
            }

            int value = GetPortInteger("input", methodParams);

            // Example: 42 becomes "42". The negative sign follows the current culture.
            return value.ToString();
        }
    }
}
