/*
 * Turns a bool input into text on the string output through bool.ToString, which gives "True" or
 * "False". Any port name other than "output" gives an empty string.
 */
using XNode;
using UnityEngine;

namespace LansaLix.Ares.ConversionNodes
{
    [NodeTint("#3300A0")]
    public class BoolToStringNode : ActionNodeBase, IActionNodeString
    {
        [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override), SerializeField]
        private PortBool input = new PortBool();

        [Output(backingValue = ShowBackingValue.Never, connectionType = ConnectionType.Multiple), SerializeField]
        private PortString output = new PortString();

        public override string GetDescription()
        {
            return $"Converts an bool into a string.";
        }

        public string GetString(string portName, ActionNodeMethodParameters methodParams)
        {
            if (portName != "output")
            {
                // An empty string means the caller asked for a port this node does not have.
                return string.Empty;
            }

            bool value = GetPortBool("input", methodParams);

            return value.ToString();
        }
    }
}
