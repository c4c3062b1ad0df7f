/*
 * Turns a rarity value into text on the string output using RarityType's own ToString. Any port
 * name other than "output" gives an empty string.
 */
using XNode;
using UnityEngine;

namespace LansaLix.Ares.ConversionNodes
{
    [NodeTint("#3300A0")]
    public class RarityTypeToStringNode : ActionNodeBase, IActionNodeString
    {
        [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override), SerializeField]
        private PortRarityType input = new PortRarityType();

        [Output(backingValue = ShowBackingValue.Never, connectionType = ConnectionType.Multiple), SerializeField]
        private PortString output = new PortString();

        public override string GetDescription()
        {
            return $"Converts a rarity type into a string.";
        }

        public string GetString(string portName, ActionNodeMethodParameters methodParams)
        {
            if (portName != "output")
            {
                return string.Empty;
            }

            // The text is whatever RarityType.ToString yields for this value, and no formatting is
            // applied here.
            RarityType value = GetPortRarityType("input", methodParams);

            return value.ToString();
        }
    }
}
