/*
 * Deals damage that DamageHelper derives from the percent and stat inputs. There are two entry
 * points. Resolve builds helper parameters against the writable world and passes them to
 * DamageHelper.DamageNode to apply the hit. CollectDamage builds the same parameters with no
 * change list and only reads the amounts from DamageHelper.GetDamage. Both go through
 * GetDamageHelperParams, so they read the ports the same way. If it fails, each returns
 * GetExitNode() without dealing or reporting damage.
 */
using System.Collections.Generic;
using LansaLix.SharedDataLoader;
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs.ActionNodes
{
    [XNode.Node.NodeTint("#00A0A0")]
    public sealed class DamageActionNode : ActionNodeBase
    {
        public override string GetDescription()
        {
            return "Applies amount damage to a target unitId";
        }

        [SerializeField, Input] private PortControl enter = new PortControl();
        [SerializeField, Output] private PortControl exit = new PortControl();
        /// <summary>
        /// percent1, percent2 and the stat GUID are copied unchanged into DamageHelper.Params; how
        /// they combine into damage is decided there.
        /// </summary>
        [SerializeField, Input] private PortInteger percent1 = new PortInteger();
        [SerializeField, Input] private PortInteger percent2 = new PortInteger();
        [SerializeField, Input] private PortStatData statData = new PortStatData();

        [SerializeField, Input] private PortEntityHandle targetEntityHandle = new PortEntityHandle();

        [SerializeField, Input] private PortEntityHandle ownerEntityHandle = new PortEntityHandle();

        [SerializeField, Input] private PortActionTags actionTags = new PortActionTags();

        [SerializeField, Input] private PortBool ignoreShields = new PortBool();

        public override ActionNodeBase Resolve(ActionNodeMethodParameters methodParams, WorldStateChanges worldStateChanges)
        {
            // Preview returns before any port is read, so no damage change is queued.
            if (methodParams.isPreview) { return GetExitNode(); }

            if (methodParams.worldState == null)
            {
                Log.Warning(LogGroups.ActionStack, "Resolve called with a null world state, in non-preview mode");
                return GetExitNode();
            }

            // The writable state feeds the AI intent database and DamageNode; the databases below
            // come from the read-only view.
            WorldState worldState = methodParams.worldState;
            AIActionIntentDB aiActionIntentDB = worldState.GetAIActionIntentDB();

            WorldState.IReadonly worldStateRo = methodParams.worldStateRo;
            UnitCombatDB.IReadonly unitCombatDbRo = worldStateRo.GetUnitCombatDBRo();
            AbilityDB.IReadonly abilityDbRo = worldStateRo.GetAbilityDBRo();
            TotemDB.IReadonly totemDbRo = worldStateRo.GetTotemDBRo();
            WorldBoardDB.IReadonly worldBoardDbRo = worldStateRo.GetWorldBoardDBRo();

            // Passes false for previewOnly and the live change list, so the resulting parameters
            // can record changes.
            if (!GetDamageHelperParams(methodParams, unitCombatDbRo, abilityDbRo, false, worldStateChanges, out DamageHelper.Params damageHelperParams))
            {
                return GetExitNode();
            }

            DamageHelper.DamageNode(
                damageHelperParams,
                methodParams.playerRecordUpdateParams,
                aiActionIntentDB,
                unitCombatDbRo,
                totemDbRo,
                worldBoardDbRo,
                methodParams.worldEngine,
                worldState,
                methodParams.assetLibrary,
                worldStateChanges
            );

            return GetExitNode();
        }

        /// <summary>
        /// Reports the damage this node would deal without changing the world. The figures come
        /// from the same parameter builder Resolve uses.
        /// </summary>
        public override ActionNodeBase CollectDamage(ActionState.IReadonly actionState, ActionData actionData, bool tooltipOnly,
            WorldState.IReadonly worldStateRo, AssetLibrary assetLibrary, out int baseDamageAmount,
            out int buffedDamageAmount, out int finalDamageAmount, out bool ignoresShield)
        {
            UnitCombatDB.IReadonly unitCombatDbRo = worldStateRo.GetUnitCombatDBRo();
            AbilityDB.IReadonly abilityDbRo = worldStateRo.GetAbilityDBRo();

            // The outputs are zeroed first, so a failed parameter build reports zero damage and no
            // shield bypass.
            baseDamageAmount = 0;
            buffedDamageAmount = 0;
            finalDamageAmount = 0;
            ignoresShield = false;

            // Built only from the action state, the read-only world and the asset library; two
            // arguments are null, so port values are read as in Resolve.
            ActionNodeMethodParameters methodParams = new ActionNodeMethodParameters(actionState, actionData, null,
                null, worldStateRo, assetLibrary);

            // A null change list goes into the parameters, so GetDamage has nowhere to record
            // world changes.
            if (!GetDamageHelperParams(methodParams, unitCombatDbRo, abilityDbRo, tooltipOnly, null, out DamageHelper.Params damageHelperParams))
            {
                return GetExitNode();
            }

            DamageResult damageResult = DamageHelper.GetDamage(damageHelperParams);
            baseDamageAmount = damageResult.BaseDamageAmount;
            buffedDamageAmount = damageResult.BuffedDamageAmount;
            finalDamageAmount = damageResult.FinalDamageAmount;
            // This echoes the ignoreShields port value rather than anything GetDamage computed.
            ignoresShield = damageHelperParams.ignoreShield;

            return GetExitNode();
        }

        /// <summary>
        /// Reads every damage input port and packs the values into one DamageHelper.Params. It
        /// fails only when the asset library has no ActionData for the action's GUID.
        /// </summary>
        private bool GetDamageHelperParams(ActionNodeMethodParameters methodParams, UnitCombatDB.IReadonly unitCombatDbRo, AbilityDB.IReadonly abilityDbRo, bool previewOnly, WorldStateChanges worldStateChanges, out DamageHelper.Params value)
        {
            // The out value must be set on every path, so it starts as default and is only
            // replaced on success.
            value = default;
            int percent1 = GetPortInteger(nameof(this.percent1), methodParams);
            int percent2 = GetPortInteger(nameof(this.percent2), methodParams);

            string statDataGuid = GetPortStatData(nameof(statData), methodParams);
            EntityHandle ownerEntityHandle = GetPortEntityHandle(nameof(this.ownerEntityHandle), methodParams);
            EntityHandle targetEntityHandle = GetPortEntityHandle(nameof(this.targetEntityHandle), methodParams);

            bool ignoreShield = GetPortBool(nameof(this.ignoreShields), methodParams);

            // A new list is made on each call and filled by GetPortActionTags, so tags from one
            // resolve never carry into the next.
            var matchingTags = new List<string>();
            GetPortActionTags(nameof(this.actionTags), methodParams, matchingTags);

            // Only the GUID of methodParams.actionData is used; the ActionData passed on is the
            // copy found in the asset library. A miss is logged and returns false, and both
            // callers then skip damage.
            if (!(methodParams.assetLibrary.TryGetData(methodParams.actionData.Guid, out ActionData actionData)))
            {
                Log.Error(LogGroups.GameData, "Unable to retrieve SharedSOs version of ActionData with guid: " + methodParams.actionData.Guid);
                return false;
            }

            // Crit, dodge, damage multipliers and on-hitting procs are always enabled here; no
            // port can turn them off.
            value = new DamageHelper.Params
            {
                percent1 = percent1,
                percent2 = percent2,
                statDataGuid = statDataGuid,
                ownerEntityHandle = ownerEntityHandle,
                targetEntityHandle = targetEntityHandle,
                allowCrit = true,
                allowDodge = true,
                allowDamageMult = true,
                allowOnHittingProc = true,
                matchingTags = matchingTags,
                unitCombatDbRo = unitCombatDbRo,
                abilityDbRo = abilityDbRo,
                ignoreShield = ignoreShield,
                worldState = methodParams.worldState,
                worldStateRo = methodParams.worldStateRo,
                worldEngine = methodParams.worldEngine,
                assetLibrary = methodParams.assetLibrary,
                worldStateChanges = worldStateChanges,
                actionData = actionData,
                abilityData = methodParams.abilityData,
                abilityInUseHandle = methodParams.abilityInUseHandle,
                parentAbilityInUseHandle = methodParams.parentAbilityInUseHandle,
                statusEffectData = methodParams.statusEffectData,
                lootableData = methodParams.lootableData
            };

            return true;
        }
    }
}
