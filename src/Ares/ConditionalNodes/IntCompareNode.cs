/*
 * Compares two integer inputs with one of five comparators, chosen in the serialized comparator
 * field, and resolves the node's condition to the result. value1 is always the left operand.
 */
using XNode;
using UnityEngine;

namespace LansaLix.Ares.ConditionalNodes
{
    [NodeTint("#0030A0")]
    public sealed class IntCompareNode : ConditionalNodeBase
    {
        public enum IntComparator
        {                                   
            Equals,
            GreaterThan,
            LessThan,
            GreaterEqualTo,
            LessEqualTo
        }

        [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override), SerializeField]
        private PortInteger value1 = new PortInteger();

        [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override), SerializeField]
        private PortInteger value2 = new PortInteger();

        /// <summary>
        /// A new node starts on Equals, the enum's zero value.
        /// </summary>
        [SerializeField]
        private IntComparator comparator;

        public override string GetDescription()
        {
            return $"Compares equality of 2 Ints and proceeds output based on result.";
        }

        protected override bool GetResolvedCondition(ActionNodeMethodParameters methodParams)
        {
            int value1 = GetPortInteger("value1", methodParams);
            int value2 = GetPortInteger("value2", methodParams);

            // Example with value1 = 3 and value2 = 5: Equals false, GreaterThan false, LessThan
            // true, GreaterEqualTo false, LessEqualTo true.
            switch (comparator)
            {
                case IntComparator.Equals:
                    return value1 == value2;
                case IntComparator.GreaterThan:
                    return value1 > value2;
                case IntComparator.LessThan:
                    return value1 < value2;
                case IntComparator.GreaterEqualTo:
                    return value1 >= value2;
                case IntComparator.LessEqualTo:
                    return value1 <= value2;
                // This branch runs only for a value outside the enum, which is treated as Equals.
                default:
                    return value1 == value2;
            }
        }
    }
}
