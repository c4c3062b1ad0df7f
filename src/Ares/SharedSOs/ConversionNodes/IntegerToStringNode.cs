/*
 * Turns the integer read from its input port into a string on its output port.
 */
using UnityEngine;
using XNode;

namespace LansaLix.Ares.SharedSOs.ConversionNodes
{
     [Node.NodeTint("#3300A0")]
     public class IntegerToStringNode : ActionNodeBase, IActionNodeString
     {
          [SerializeField] [Input] private PortInteger input = new PortInteger();
          [SerializeField] [Output(connectionType = ConnectionType.Multiple)] private PortString output = new PortString();

          public override string GetDescription()
          {
               return "Converts an integer into a string.";
          }

          public string GetString(string portName, ActionNodeMethodParameters methodParams)
          {
               // Any other port name gives an empty string.
               if ( portName != "output" )
                    return string.Empty;

               // The port is found by the string "input", which must match the field name, since
               // ports are looked up by name.
               return GetPortInteger("input", methodParams).ToString();
          }
     }
}
