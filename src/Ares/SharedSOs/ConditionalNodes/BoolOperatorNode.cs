/*
 * Condition node that reads two bool input ports and combines them with AND or OR, as chosen in
 * the inspector, then hands the result back through GetResolvedCondition.
 */
using UnityEngine;

namespace LansaLix.Ares.SharedSOs.ConditionalNodes
{
     [XNode.Node.NodeTint("#0030A0")]
     public sealed class BoolOperatorNode : ConditionalNodeBase
     {
          /// <summary>
          /// Any value other than AND falls through to the OR branch below.
          /// </summary>
          [SerializeField] private BoolOperator boolOperator = BoolOperator.AND;

          [SerializeField] [XNode.Node.Input] private PortBool value1 = new PortBool();
          [SerializeField] [XNode.Node.Input] private PortBool value2 = new PortBool();

          public override string GetDescription()
          {
               return "Returns the result of the bool operation between the 2 input bool values.";
          }

          protected override bool GetResolvedCondition(ActionNodeMethodParameters methodParams)
          {
               // Both inputs are read before the switch, so both upstream ports are evaluated even
               // when AND has a false first value; the port name strings must match the field
               // names.
               var value1Result = GetPortBool("value1", methodParams);
               var value2Result = GetPortBool("value2", methodParams);
               switch ( boolOperator )
               {
                    case BoolOperator.AND:
                         return value1Result && value2Result;
                    case BoolOperator.OR:
                    default:
                         return value1Result || value2Result;
               }
          }

          public enum BoolOperator
          {
               AND,
               OR
          }
     }
}
