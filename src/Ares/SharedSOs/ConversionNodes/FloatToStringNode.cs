/*
 * Turns the float read from its input port into a string on its output port.
 */
using UnityEngine;
using XNode;

namespace LansaLix.Ares.SharedSOs.ConversionNodes
{
     [Node.NodeTint("#3300A0")]
     public class FloatToStringNode : ActionNodeBase, IActionNodeString
     {
          [SerializeField] [Input] private PortFloat input = new PortFloat();
          [SerializeField] [Output(connectionType = ConnectionType.Multiple)] private PortString output = new PortString();

          public override string GetDescription()
          {
               return "Converts a float into a string.";
          }

          public string GetString(string portName, ActionNodeMethodParameters methodParams)
          {
               // Any other port name gives an empty string.
               if ( portName != "output" )
                    return string.Empty;

               // Parameterless float ToString uses the current culture, so the decimal separator
               // can differ between machines.
               return GetPortFloat("input", methodParams).ToString();
          }
     }
}
