/*
 * Counts the effective stacks of a status effect on a unit, either for one specific status
 * instance or summed over every instance with the requested status id. A valid instance handle
 * takes the first path: a pooled state copy is filled from the status database, and its stacks are
 * computed with that status's data from the asset library. Otherwise the unit's live status list
 * is walked and the matching instances are added up. Any lookup that fails leaves the count at 0.
 */
using System.Collections.Generic;
using LansaLix.Ares.SharedSOs;
using LansaLix.Ares.WorldHandle;
using LansaLix.SharedDataLoader;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.UnitStatNodes
{
    [NodeTint("#A000A0")]
    public sealed class GetUnitStatusCountNode : ActionNodeBase, IActionNodeInteger
    {
        [SerializeField] [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override)] private PortEntityHandle unitEntityHandle = new PortEntityHandle();
        [SerializeField] [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override)] private PortStatusEffectId statusEffectId = new PortStatusEffectId();
        [TooltipAttribute("If this connection is empty, it will sum all instances.\nTo count 'this' stack/instance, connect to ActionNodeStatusEffectParams -> StatusEffectInstanceHandle")]
        [SerializeField] [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override)] [ActionNodePortCanBeNull] private PortStatusEffectHandle statusEffectInstanceHandle = new PortStatusEffectHandle();
        [SerializeField] [Output(backingValue = ShowBackingValue.Never)] private PortInteger value = new PortInteger();

        public override string GetDescription()
        {
            return "Get the requested status effect stack count for the unit. If statusEffectInstanceHandle is not provided, then all status effect instances will be summed.";
        }

        public int GetInteger(string portName, ActionNodeMethodParameters methodParams)
        {
            // A request for any port other than the output returns -1.
            if (portName != nameof(value))
            {
                return -1;
            }

            string statusEffectDataId = GetPortStatusEffectId(nameof(statusEffectId), methodParams);
            EntityHandle unitEntityHandle = GetPortEntityHandle(nameof(this.unitEntityHandle), methodParams);
            Handle<StatusEffect> statusEffectInstanceHandle = GetPortHandle<StatusEffect>(nameof(this.statusEffectInstanceHandle), methodParams);

            StatusEffectDB.IReadonly statusEffectDbRo = methodParams.worldStateRo.GetStatusEffectDBRo();
            AbilityDB.IReadonly abilityDbRo = methodParams.worldStateRo.GetAbilityDBRo();
            AssetLibrary assetLibrary = methodParams.assetLibrary;

            // Starting at 0 means a failed copy, unknown status data or no matching instance all
            // return 0.
            int stacks = 0;
            // With a valid instance handle, the statusEffectId port is not consulted; the
            // instance's own status data id selects the data used for its stacks.
            if (statusEffectInstanceHandle.IsValid) //Permanent bonuses don't have a statusEffectInstanceHandle
            {
                // The single instance is read through a pooled StatusEffectState copy held only
                // inside this using block, not through the database's live entry.
                using (GenericPools.Get<StatusEffectState>(out StatusEffectState stateCopy))
                {
                    // If no copy can be made for this unit and handle, stacks stays 0.
                    if (statusEffectDbRo.TryGetStatusEffectStateCopy(/*in*/ unitEntityHandle, /*in*/ statusEffectInstanceHandle, ref stateCopy))
                    {
                        if (assetLibrary.TryGetData(stateCopy.StatusDataId, out StatusEffectData statusEffectData))
                        {
                            stacks = stateCopy.GetEffectiveStacks(abilityDbRo, statusEffectData);
                        }
                    }
                }
            }
            else
            {
                //Don't cache states because they can get removed while iterating.  Example green slime removing shield regen we won't know which ones to count stacks unless we cache, because they stop being counted.
                IEnumerable<StatusEffectState.IReadOnly> statusEffectInstanceHandles = statusEffectDbRo.GetStatusEffects(/*in*/ unitEntityHandle);

                foreach (StatusEffectState.IReadOnly state in statusEffectInstanceHandles)
                {
                    // Only instances of the requested status id contribute to the sum.
                    if (state.StatusDataId != statusEffectDataId)
                    {
                        continue;
                    }

                    // An instance whose data is missing from the asset library adds nothing, and
                    // the count carries on with the rest.
                    if (!assetLibrary.TryGetData(state.StatusDataId, out StatusEffectData statusEffectData))
                    {
                        continue;
                    }

                    // Effective stacks are summed, not raw ones: two matching instances with 2 and
                    // 3 effective stacks give 5.
                    stacks += state.GetEffectiveStacks(abilityDbRo, statusEffectData);
                }
            }

            return stacks;
        }
    }
}
