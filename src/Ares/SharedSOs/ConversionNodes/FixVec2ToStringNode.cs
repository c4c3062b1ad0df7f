/*
 * Turns the FixVec2 from its input port into text on its output port, using the vector's own
 * ToString formatting.
 */
using UnityEngine;
using XNode;

namespace LansaLix.Ares.SharedSOs.ConversionNodes
{
     [Node.NodeTint("#3300A0")]
     public class FixVec2ToStringNode : ActionNodeBase, IActionNodeString
     {
          [SerializeField] [Input] private PortFixVec2 input = new PortFixVec2();
          [SerializeField] [Output(connectionType = ConnectionType.Multiple)] private PortString output = new PortString();

          public override string GetDescription()
          {
               return "Converts a FixVec2 into a string.";
          }

          public string GetString(string portName, ActionNodeMethodParameters methodParams)
          {
               // Any port name other than output returns an empty string, so callers get no text
               // rather than an exception.
               if ( portName != "output" )
                    return string.Empty;

               return GetPortFixVec2("input", methodParams).ToString();
          }
     }
}
