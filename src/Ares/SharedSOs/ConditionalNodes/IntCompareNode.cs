/*
 * Condition node that reads two integer input ports and compares them with the operator picked in
 * the inspector. Five comparisons are supported, although the description text mentions only
 * equality, and Equals is the default.
 */
using UnityEngine;

namespace LansaLix.Ares.SharedSOs.ConditionalNodes
{
     [XNode.Node.NodeTint("#0030A0")]
     public sealed class IntCompareNode : ConditionalNodeBase
     {
          [SerializeField] private IntComparator comparator = IntComparator.Equals;

          [SerializeField] [XNode.Node.Input] private PortInteger value1 = new PortInteger();
          [SerializeField] [XNode.Node.Input] private PortInteger value2 = new PortInteger();

          public override string GetDescription()
          {
               return "Compares equality of 2 Ints and proceeds output based on result.";
          }

          protected override bool GetResolvedCondition(ActionNodeMethodParameters methodParams)
          {
               var value1Result = GetPortInteger("value1", methodParams);
               var value2Result = GetPortInteger("value2", methodParams);
               // value1 is always the left operand: with value1 = 5 and value2 = 3, GreaterThan
               // gives true and LessEqualTo gives false.
               switch ( comparator )
               {
                    case IntComparator.GreaterThan:
                         return value1Result > value2Result;
                    case IntComparator.LessThan:
                         return value1Result < value2Result;
                    case IntComparator.GreaterEqualTo:
                         return value1Result >= value2Result;
                    case IntComparator.LessEqualTo:
                         return value1Result <= value2Result;
                    case IntComparator.Equals:
                    // An enum value outside the listed members falls back to equality.
                    default:
                         return value1Result == value2Result;
               }
          }

          /// <summary>
          /// Unity stores enum fields as their underlying integer, so reordering these members
          /// changes which comparison existing assets select.
          /// </summary>
          public enum IntComparator
          {
               Equals,
               GreaterThan,
               LessThan,
               GreaterEqualTo,
               LessEqualTo
          }
     }
}
