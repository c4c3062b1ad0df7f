/*
 * Turns an entity handle into text on the string output using EntityHandle's own ToString. It
 * accepts any EntityHandle, not only units. Any port name other than "output" gives an empty
 * string.
 */
using XNode;
using UnityEngine;

namespace LansaLix.Ares.ConversionNodes
{
    [NodeTint("#3300A0")]
    public class UnitHandleToStringNode : ActionNodeBase, IActionNodeString
    {
        [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override), SerializeField]
        private PortEntityHandle input = new PortEntityHandle();

        [Output(backingValue = ShowBackingValue.Never, connectionType = ConnectionType.Multiple), SerializeField]
        private PortString output = new PortString();

        public override string GetDescription()
        {
            return $"Converts a EntityHandle into a string.";
        }

        public string GetString(string portName, ActionNodeMethodParameters methodParams)
        {
            if (portName != "output")
            {
                return string.Empty;
            }

            return GetPortEntityHandle("input", methodParams).ToString();
        }
    }
}
