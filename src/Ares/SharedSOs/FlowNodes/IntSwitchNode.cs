/*
 * Flow node that routes graph execution to one of several control outputs, based on an integer
 * read from its input port. Resolve changes nothing in the world state and only picks the next
 * node. Values 0 through 10 select the matching named output, and any other value selects Default.
 * The chosen output's first connection is the next node. Null is returned when that output is not
 * connected.
 */
using UnityEngine;
using XNode;

namespace LansaLix.Ares.SharedSOs.FlowNodes
{
     public class IntSwitchNode : ActionNodeBase
     {
          /// <summary>
          /// Control input through which execution arrives; it is not read in this class.
          /// </summary>
          [SerializeField] [Input] PortControl enter = new PortControl();
          /// <summary>
          /// Integer that picks the exit; it is looked up by the string "input", so the field name
          /// must stay.
          /// </summary>
          [SerializeField] [Input] PortInteger input = new PortInteger();

          public override string GetDescription()
          {
               return "Controls flow of graph based on switch statement.";
          }

          /// <summary>
          /// worldStateChanges is left untouched; the switch only decides the next node.
          /// </summary>
          public override ActionNodeBase Resolve(ActionNodeMethodParameters methodParams, WorldStateChanges worldStateChanges)
          {
               return GetExitNode(methodParams);
          }

          /// <summary>
          /// Reads the integer input and hands it to the private overload below, which maps it to a
          /// port.
          /// </summary>
          protected override ActionNodeBase GetExitNode(ActionNodeMethodParameters methodParams)
          {
               // Nothing is cached here, so the value is fetched through the input port on every
               // call and the route can change between calls.
               int result = GetPortInteger("input", methodParams);
               return GetExitNode(result);
          }


          /// <summary>
          /// Output ports are found by these field names as strings in GetExitNode(int), so
          /// renaming a field without updating its string leaves that case unable to find its port.
          /// </summary>
          [SerializeField] [Output] PortControl Zero = new PortControl();
          [Output] [SerializeField] PortControl One = new PortControl();
          [SerializeField] [Output] PortControl Two = new PortControl();
          [SerializeField] [Output] PortControl Three = new PortControl();
          [SerializeField] [Output] PortControl Four = new PortControl();
          [SerializeField] [Output] PortControl Five = new PortControl();
          [Output] [SerializeField] PortControl Six = new PortControl();
          [Output] [SerializeField] PortControl Seven = new PortControl();
          [SerializeField] [Output] PortControl Eight = new PortControl();
          [SerializeField] [Output] PortControl Nine = new PortControl();
          [Output] [SerializeField] PortControl Ten = new PortControl();
          /// <summary>
          /// Taken for any value outside 0 to 10, such as -1 or 11; it is not used as a fallback
          /// when a numbered output is unconnected.
          /// </summary>
          [SerializeField] [Output] PortControl Default = new PortControl();

          /// <summary>
          /// Each case looks up its port by name and returns the node on connection 0; any further
          /// connections on the same output are ignored.
          /// </summary>
          private ActionNodeBase GetExitNode(int value)
          {
               switch ( value )
               {
                    // Example: input 0 with Zero connected returns that node; with Zero
                    // unconnected the case breaks and the method returns null rather than trying
                    // Default.
                    case 0:
                    {
                         NodePort nodePort = GetPort("Zero");
                         // The null check covers a port name that does not resolve;
                         // ConnectionCount > 0 guards GetConnection(0).
                         if ( nodePort != null && nodePort.ConnectionCount > 0 )
                         {
                              // The as cast yields null if the connected node is not an
                              // ActionNodeBase.
                              return nodePort.GetConnection(0).node as ActionNodeBase;
                         }
                    }
                         break;
                    case 1:
                    {
                         NodePort nodePort = GetPort("One");
                         if ( nodePort != null && nodePort.ConnectionCount > 0 )
                         {
                              return nodePort.GetConnection(0).node as ActionNodeBase;
                         }
                    }
                         break;
                    case 2:
                    {
                         NodePort nodePort = GetPort("Two");
                         if ( nodePort != null && nodePort.ConnectionCount > 0 )
                         {
                              return nodePort.GetConnection(0).node as ActionNodeBase;
                         }
                    }
                         break;
                    case 3:
                    {
                         NodePort nodePort = GetPort("Three");
                         if ( nodePort != null && nodePort.ConnectionCount > 0 )
                         {
                              return nodePort.GetConnection(0).node as ActionNodeBase;
                         }
                    }
                         break;
                    case 4:
                    {
                         NodePort nodePort = GetPort("Four");
                         if ( nodePort != null && nodePort.ConnectionCount > 0 )
                         {
                              return nodePort.GetConnection(0).node as ActionNodeBase;
                         }
                    }
                         break;
                    case 5:
                    {
                         NodePort nodePort = GetPort("Five");
                         if ( nodePort != null && nodePort.ConnectionCount > 0 )
                         {
                              return nodePort.GetConnection(0).node as ActionNodeBase;
                         }
                    }
                         break;
                    case 6:
                    {
                         NodePort nodePort = GetPort("Six");
                         if ( nodePort != null && nodePort.ConnectionCount > 0 )
                         {
                              return nodePort.GetConnection(0).node as ActionNodeBase;
                         }
                    }
                         break;
                    case 7:
                    {
                         NodePort nodePort = GetPort("Seven");
                         if ( nodePort != null && nodePort.ConnectionCount > 0 )
                         {
                              return nodePort.GetConnection(0).node as ActionNodeBase;
                         }
                    }
                         break;
                    case 8:
                    {
                         NodePort nodePort = GetPort("Eight");
                         if ( nodePort != null && nodePort.ConnectionCount > 0 )
                         {
                              return nodePort.GetConnection(0).node as ActionNodeBase;
                         }
                    }
                         break;
                    case 9:
                    {
                         NodePort nodePort = GetPort("Nine");
                         if ( nodePort != null && nodePort.ConnectionCount > 0 )
                         {
                              return nodePort.GetConnection(0).node as ActionNodeBase;
                         }
                    }
                         break;
                    case 10:
                    {
                         NodePort nodePort = GetPort("Ten");
                         if ( nodePort != null && nodePort.ConnectionCount > 0 )
                         {
                              return nodePort.GetConnection(0).node as ActionNodeBase;
                         }
                    }
                         break;
                    // Example: input 42 or -3 reaches here and follows Default's first connection.
                    default:
                    {
                         NodePort nodePort = GetPort("Default");
                         if ( nodePort != null && nodePort.ConnectionCount > 0 )
                         {
                              return nodePort.GetConnection(0).node as ActionNodeBase;
                         }
                    }
                         break;
               }
               // Reached whenever the selected output has no connection or its port is missing.
               return null;
          }
     }
}
