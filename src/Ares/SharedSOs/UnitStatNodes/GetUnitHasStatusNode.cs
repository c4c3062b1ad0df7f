/*
 * Answers whether a unit holds a given status effect with at least one effective stack, optionally
 * limited to instances applied by one source unit. The status id is first resolved to its data
 * asset, and an id with no data yields false. Without a source, the status database's
 * effective-stack count for the unit decides. With a source, each instance on the unit must match
 * the id, have positive effective stacks and have that exact source.
 */
using System.Collections.Generic;
using LansaLix.SharedDataLoader.UnityEngine;
using LansaLix.SharedDataLoader.XNode;

namespace LansaLix.Ares.SharedSOs.UnitStatNodes
{
    [Node.NodeTint("#A000A0")]
    public sealed class GetUnitHasStatusNode : ActionNodeBase, IActionNodeBool
    {
        [SerializeField, Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Override)]
        PortEntityHandle unitEntityHandle = new PortEntityHandle();
        [SerializeField, Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Override)]
        [ActionNodePortCanBeNull]
        PortEntityHandle sourceEntityHandleNullable = new PortEntityHandle();
        [SerializeField, Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Override)]
        PortStatusEffectId statusEffectId = new PortStatusEffectId();

        [SerializeField, Output(Node.ShowBackingValue.Never, Node.ConnectionType.Multiple)]
        PortBool value = new PortBool();

        public override string GetDescription()
        {
            return "Returns True if the unit has the input Status Effect. False, otherwise.";
        }

        public bool GetBool(string portName, ActionNodeMethodParameters methodParams)
        {
            if (portName != nameof(value))
            {
                return false;
            }

            string statusEffectIdPortInput = GetPortStatusEffectId(nameof(statusEffectId), methodParams);
            EntityHandle unitEntityHandlePortInput = GetPortEntityHandle(nameof(unitEntityHandle), methodParams);
            // When this nullable port yields EntityHandle.InvalidEntity, no source filter is
            // applied.
            EntityHandle sourceEntityHandlePortInput = GetPortEntityHandle(nameof(sourceEntityHandleNullable), methodParams);

            var assetLibrary = methodParams.assetLibrary;
            var abilityDBRo = methodParams.worldStateRo.GetAbilityDBRo();
            bool hasSourceEntityHandle = sourceEntityHandlePortInput != EntityHandle.InvalidEntity;

            // Both branches need the status data to compute effective stacks, so an unknown id
            // returns false before either runs.
            if (!assetLibrary.TryGetData(statusEffectIdPortInput, out StatusEffectData statusEffectData))
            {
                return false;
            }

            if (!hasSourceEntityHandle)
            {
                return methodParams.worldStateRo.GetStatusEffectDBRo().GetNumEffectiveStacks(unitEntityHandlePortInput, statusEffectData, abilityDBRo)
                    > 0;
            }

            IEnumerable<StatusEffectState.IReadOnly> statuses = methodParams.worldStateRo.GetStatusEffectDBRo().GetStatusEffects(unitEntityHandlePortInput);
            foreach (StatusEffectState.IReadOnly statusEffect in statuses)
            {
                // All three conditions must hold on the same instance. A stacked instance of the
                // same id from a different source does not count.
                if (statusEffect.StatusDataId == statusEffectIdPortInput && 
                    statusEffect.GetEffectiveStacks(abilityDBRo, statusEffectData) > 0 &&
                    statusEffect.SourceUnitEntityHandle == sourceEntityHandlePortInput)
                {
                    return true;
                }
            }
            
            return false;
        }
    }
}
