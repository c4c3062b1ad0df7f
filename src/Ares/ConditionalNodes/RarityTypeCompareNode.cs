/*
 * Compares two rarity values with one of five comparators chosen per node and resolves the node's
 * condition to the result, with value1 as the left operand. Ordering comes from RarityType's own
 * comparison operators, so GreaterThan and the others follow how RarityType values rank against
 * each other.
 */
using XNode;
using UnityEngine;

namespace LansaLix.Ares.ConditionalNodes
{
    [NodeTint("#0030A0")]
    public sealed class RarityTypeCompareNode : ConditionalNodeBase
    {
        /// <summary>
        /// This nested enum is separate from the one in IntCompareNode, so the two types are
        /// distinct even though their member lists match.
        /// </summary>
        public enum IntComparator
        {                                   
            Equals,
            GreaterThan,
            LessThan,
            GreaterEqualTo,
            LessEqualTo
        }

        [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override), SerializeField]
        private PortRarityType value1 = new PortRarityType();

        [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override), SerializeField]
        private PortRarityType value2 = new PortRarityType();

        /// <summary>
        /// A new node starts on Equals, the enum's zero value.
        /// </summary>
        [SerializeField]
        private IntComparator comparator;

        public override string GetDescription()
        {
            return $"Compares equality of 2 RarityTypes and proceeds output based on result.";
        }

        protected override bool GetResolvedCondition(ActionNodeMethodParameters methodParams)
        {
            RarityType value1 = GetPortRarityType("value1", methodParams);
            RarityType value2 = GetPortRarityType("value2", methodParams);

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
                // This branch runs only for a value outside the enum and falls back to equality.
                default:
                    return value1 == value2;
            }
        }
    }
}
