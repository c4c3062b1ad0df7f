/*
 * Resolves its condition to the IsValid flag of the entity handle read from its single input port,
 * with no world state lookup made here.
 */
using XNode;
using UnityEngine;

namespace LansaLix.Ares.ConditionalNodes
{
    [NodeTint("#0030A0")]
    public sealed class EntityHandleIsValidNode : ConditionalNodeBase
    {
        [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override), SerializeField]
        private PortEntityHandle entityHandle = new PortEntityHandle();

        public override string GetDescription()
        {
            return $"Returns whether entity handle is valid";
        }

        protected override bool GetResolvedCondition(ActionNodeMethodParameters methodParams)
        {
            EntityHandle entityHandle = GetPortEntityHandle("entityHandle", methodParams);

            return entityHandle.IsValid;
        }
    }
}
