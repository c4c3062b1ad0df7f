/*
 * Answers whether a unit carries a given status effect with at least one effective stack,
 * optionally counting only instances applied by one source unit. Port values are resolved first,
 * and then the status data is loaded from the asset library. Without a source, the unit's total
 * effective stacks decide the answer. With a source, the unit's status instances are walked and
 * each is checked for a matching id, positive effective stacks and a matching source.
 */
using System.Collections.Generic;
using FixedPointy;
using LansaLix.SharedDataLoader;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.UnitStatNodes
{
    [NodeTint("#A000A0")]
    public sealed class GetUnitHasStatusNode : ActionNodeBase, IActionNodeBool
    {
        [SerializeField] [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override)] private PortEntityHandle unitEntityHandle = new PortEntityHandle();
        /// <summary>
        /// May be left null; an InvalidEntity value here means no source filter is applied.
        /// </summary>
        [SerializeField] [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override)] [ActionNodePortCanBeNull] private PortEntityHandle sourceEntityHandleNullable = new PortEntityHandle();
        [SerializeField] [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override)] private PortStatusEffectId statusEffectId = new PortStatusEffectId();
        [SerializeField] [Output(backingValue = ShowBackingValue.Never)] private PortBool value = new PortBool();

        public override string GetDescription()
        {
            return "Returns True if the unit has the input Status Effect. False, otherwise.";
        }

        public bool GetBool(string portName, ActionNodeMethodParameters methodParams)
        {
            // Any port other than the output reads as false.
            if (portName != nameof(value))
            {
                return false;
            }

            string statusEffectDataId = GetPortStatusEffectId(nameof(statusEffectId), methodParams);
            EntityHandle unitEntityHandle = GetPortEntityHandle(nameof(unitEntityHandle), methodParams);
            EntityHandle sourceEntityHandleNullable = GetPortEntityHandle(nameof(this.sourceEntityHandleNullable), methodParams);


            AssetLibrary assetLibrary = methodParams.assetLibrary;
            AbilityDB.IReadonly abilityDb = methodParams.worldStateRo.GetAbilityDBRo();
            // InvalidEntity marks that no source was given; any other handle, even one for a unit
            // with no statuses, switches to the per-instance search below.
            bool sourceEntityHandleIsSpecified = sourceEntityHandleNullable != EntityHandle.InvalidEntity;
            // An id unknown to the asset library answers false before either branch, since
            // effective stacks can't be computed without the status data.
            if (!assetLibrary.TryGetData(statusEffectDataId, out StatusEffectData statusEffectData))
            {
                return false;
            }

            if (!sourceEntityHandleIsSpecified)
            {
                //Shortcut, just check if unit has ANY of the requested status regardless of WHOSE status.
                return methodParams.worldStateRo.GetStatusEffectDBRo().GetNumEffectiveStacks(unitEntityHandle, statusEffectData, abilityDb) > 0;
            }
            
            //Intentionally not cached since this may actually get modified while iterating below.  Example - Green Slime removes Shield Regen from oneself while iterating over entity's SE's.
            IEnumerable<StatusEffectState.IReadOnly> seReadonlies = methodParams.worldStateRo.GetStatusEffectDBRo().GetStatusEffects(unitEntityHandle);


            //Since source entity was specified, need to look for unit's Status by StatusData.Id THAT was also applied by the source unit.
            foreach (StatusEffectState.IReadOnly seReadonly in seReadonlies)
            {
                if (seReadonly.StatusDataId != statusEffectDataId)
                {
                    continue;
                }

                // An instance whose effective stacks, computed with the ability database, come to
                // zero or less counts as absent.
                if (seReadonly.GetEffectiveStacks(abilityDb, statusEffectData) <= 0)
                {
                    continue;
                }

                // An instance with the right id from another source is skipped; the loop goes on
                // because another instance of the same status may come from the requested source.
                if (seReadonly.SourceUnitEntityHandle != sourceEntityHandleNullable)
                {
                    continue;
                }

                // The first instance that passes all three checks ends the search.
                return true;
            }

            return false;
        }
    }
}
