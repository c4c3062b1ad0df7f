/*
 * Turns a float input into text on the string output. Any port name other than "output" gives an
 * empty string.
 */
using UnityEngine;
using XNode;

namespace LansaLix.Ares.ConversionNodes
{
    [NodeTint("#3300A0")]
    public class FloatToStringNode : ActionNodeBase, IActionNodeString
    {
        [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override), SerializeField]
        private PortFloat input = new PortFloat();

        [Output(backingValue = ShowBackingValue.Never, connectionType = ConnectionType.Multiple), SerializeField]
        private PortString output = new PortString();

        public override string GetDescription()
        {
            return $"Converts a float into a string.";
        }

        public string GetString(string portName, ActionNodeMethodParameters methodParams)
        {
            if (portName != "output")
            {
                return string.Empty;
            }

            float value = GetPortFloat("input", methodParams);

            // float.ToString() formats with the current culture, so 1.5 can come out as "1,5" on
            // some systems.
            return value.ToString();
        }
    }
}
