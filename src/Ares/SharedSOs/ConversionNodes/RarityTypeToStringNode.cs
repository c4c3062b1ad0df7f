/*
 * Turns the rarity value from its input port into a string on its output port.
 */
using UnityEngine;
using XNode;

namespace LansaLix.Ares.SharedSOs.ConversionNodes
{
     [Node.NodeTint("#3300A0")]
     public class RarityTypeToStringNode : ActionNodeBase, IActionNodeString
     {
          [SerializeField] [Input] private PortRarityType input = new PortRarityType();
          [SerializeField] [Output(connectionType = ConnectionType.Multiple)] private PortString output = new PortString();

          public override string GetDescription()
          {
               return "Converts a rarity type into a string.";
          }

          public string GetString(string portName, ActionNodeMethodParameters methodParams)
          {
               // Any other port name gives an empty string.
               if ( portName != "output" )
                    return string.Empty;

               // The "input" string must match the field name for the port lookup; the text comes
               // from ToString on whatever GetPortRarityType returns.
               return GetPortRarityType("input", methodParams).ToString();
          }
     }
}
