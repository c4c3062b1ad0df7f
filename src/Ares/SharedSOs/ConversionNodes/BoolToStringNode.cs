/*
 * Exposes the bool read from its input port as a string on its output port, for nodes that consume
 * text.
 */
using UnityEngine;
using XNode;

namespace LansaLix.Ares.SharedSOs.ConversionNodes
{
     [Node.NodeTint("#3300A0")]
     public class BoolToStringNode : ActionNodeBase, IActionNodeString
     {
          [SerializeField] [Input] private PortBool input = new PortBool();
          [SerializeField] [Output(connectionType = ConnectionType.Multiple)] private PortString output = new PortString();

          public override string GetDescription()
          {
               return "Converts an bool into a string.";
          }

          public string GetString(string portName, ActionNodeMethodParameters methodParams)
          {
               // Any other port name gives an empty string.
               if ( portName != "output" )
                    return string.Empty;

               // .NET formats bools as "True" or "False".
               return GetPortBool("input", methodParams).ToString();
          }
     }
}
