/*
 * Counts the effective stacks of a status effect on a unit, either for one specific instance or
 * summed over all instances with a given status id. A valid instance handle selects the first
 * path: a pooled StatusEffectState receives a copy of that instance, and the copy's own id picks
 * the data used for stacks. Otherwise every status on the unit whose id equals the id port adds
 * its effective stacks. A missing instance or status data that can't be resolved adds 0.
 */
using System.Collections.Generic;
using LansaLix.Ares.WorldHandle;
using LansaLix.SharedDataLoader.UnityEngine;
using LansaLix.SharedDataLoader.XNode;

namespace LansaLix.Ares.SharedSOs.UnitStatNodes
{
    [Node.NodeTint("#A000A0")]
    public sealed class GetUnitStatusCountNode : ActionNodeBase, IActionNodeInteger
    {
        [SerializeField, Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Override)]
        PortEntityHandle unitEntityHandle = new PortEntityHandle();
        [SerializeField, Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Override)]
        PortStatusEffectId statusEffectId = new PortStatusEffectId();
        [SerializeField, Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Override)]
        [ActionNodePortCanBeNull]
        [Tooltip("If this connection is empty, it will sum all instances.\nTo count 'this' stack/instance, connect to ActionNodeStatusEffectParams -> StatusEffectInstanceHandle")]
        PortStatusEffectHandle statusEffectInstanceHandle = new PortStatusEffectHandle();

        [SerializeField, Output(Node.ShowBackingValue.Never, Node.ConnectionType.Multiple)]
        PortInteger value = new PortInteger();

        public override string GetDescription()
        {
            return "Get the requested status effect stack count for the unit. If statusEffectInstanceHandle is not provided, then all status effect instances will be summed.";
        }

        public int GetInteger(string portName, ActionNodeMethodParameters methodParams)
        {
            if (portName != nameof(value))
            {
                return - 1;
            }

            string statusEffectIdPortInput = GetPortStatusEffectId(nameof(statusEffectId), methodParams);
            EntityHandle unitEntityHandle = GetPortEntityHandle(nameof(unitEntityHandle), methodParams);
            // Left unconnected, this handle is invalid, which sends evaluation to the summing
            // branch.
            Handle<StatusEffect> statusEffectInstanceHandlePortInput = GetPortHandle<StatusEffect>(nameof(statusEffectInstanceHandle), methodParams);

            var statusEffectDBRo = methodParams.worldStateRo.GetStatusEffectDBRo();
            var abilityDBRo = methodParams.worldStateRo.GetAbilityDBRo();
            var assetLibrary = methodParams.assetLibrary;

            int stacks = 0;

            if (statusEffectInstanceHandlePortInput.IsValid)
            {
                // The pooled state is scoped to this using block, so everything needed from it is
                // read inside.
                using (GenericPools.Get(out StatusEffectState statusEffectInstanceState))
                {
                    // The instance is copied into the pooled state by ref. If the handle isn't
                    // found on this unit, stacks stays 0.
                    if (statusEffectDBRo.TryGetStatusEffectStateCopy(unitEntityHandle, statusEffectInstanceHandlePortInput, ref statusEffectInstanceState))
                    {
                        // The data is looked up by the copied instance's own id, so the
                        // statusEffectId port plays no part in this branch.
                        if (assetLibrary.TryGetData(statusEffectInstanceState.StatusDataId, out StatusEffectData statusEffectData))
                        {
                            stacks = statusEffectInstanceState.GetEffectiveStacks(abilityDBRo, statusEffectData);
                        }
                    }
                }
            }
            else
            {
                IEnumerable<StatusEffectState.IReadOnly> statuses = statusEffectDBRo.GetStatusEffects(unitEntityHandle);
                foreach (StatusEffectState.IReadOnly statusEffect in statuses)
                {
                    // Example: two instances of the id with 2 and 3 effective stacks give 5.
                    if (statusEffect.StatusDataId == statusEffectIdPortInput)
                    {
                        if (assetLibrary.TryGetData(statusEffect.StatusDataId, out StatusEffectData statusEffectData))
                        {
                            stacks += statusEffect.GetEffectiveStacks(abilityDBRo, statusEffectData);
                        }
                    }
                }
            }
            return stacks;
        }
    }
}
