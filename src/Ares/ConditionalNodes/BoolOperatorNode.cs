/*
 * Combines two bool inputs with AND or OR and resolves the node's condition to the result. The
 * operator is chosen per node instance in the serialized boolOperator field.
 */
using XNode;
using UnityEngine;

namespace LansaLix.Ares.ConditionalNodes
{
    [NodeTint("#0030A0")]
    public sealed class BoolOperatorNode : ConditionalNodeBase
    {
        public enum BoolOperator
        {
            AND,
            OR
        }

        [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override), SerializeField]
        private PortBool value1 = new PortBool();

        [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override), SerializeField]
        private PortBool value2 = new PortBool();

        /// <summary>
        /// A new node starts on AND, the enum's zero value.
        /// </summary>
        [SerializeField]
        private BoolOperator boolOperator;

        public override string GetDescription()
        {
            return $"Returns the result of the bool operation between the 2 input bool values.";
        }

        protected override bool GetResolvedCondition(ActionNodeMethodParameters methodParams)
        {
            // Both ports are read before the switch, so value2 is read even when value1 is false
            // under AND. Example: true and false give false for AND and true for OR.
            bool value1 = GetPortBool("value1", methodParams);
            bool value2 = GetPortBool("value2", methodParams);

            switch (boolOperator)
            {
                case BoolOperator.AND:
                    return value1 && value2;
                case BoolOperator.OR:
                // Any value outside the enum falls through to OR.
                default:
                    return value1 || value2;
            }
        }
    }
}
