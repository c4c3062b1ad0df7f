/*
 * Deals damage based on a flat amount, with no stat or percent inputs. Resolve can apply the same
 * hit several times, while CollectDamage reports the amounts for a single hit. Both build
 * DamageHelper.Params through GetDamageHelperParams. Resolve then calls DamageHelper.DamageNode
 * once per hit with the writable world and change list. CollectDamage calls DamageHelper.GetDamage
 * on read-only state with no change list. If the asset library has no ActionData for the action's
 * GUID, both return GetExitNode() with nothing applied or reported.
 */
using System.Collections.Generic;
using LansaLix.SharedDataLoader;
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs.ActionNodes
{
    [XNode.Node.NodeTint("#00A0A0")]
    public sealed class DamageFlatAmountActionNode : ActionNodeBase
    {
        public override string GetDescription()
        {
            return "Applies amount damage to a target unitId";
        }

        [SerializeField, Input] private PortControl enter = new PortControl();
        [SerializeField, Output] private PortControl exit = new PortControl();
        [SerializeField, Input] private PortInteger amount = new PortInteger();
        /// <summary>
        /// Copied into Params.ignoreGodMode; DamageHelper decides what it affects.
        /// </summary>
        [SerializeField, Input] private PortBool ignoreGodMode = new PortBool();
        [SerializeField, Input] private PortEntityHandle targetEntityHandle = new PortEntityHandle();
        [SerializeField, Input] private PortEntityHandle ownerEntityHandle = new PortEntityHandle();
        /// <summary>
        /// Passed as Params.additionalCritDamage; it can only matter on hits where DamageHelper
        /// allows a crit.
        /// </summary>
        [SerializeField, Input] private PortInteger additionalCritDamage = new PortInteger();
        [SerializeField, Input] private PortActionTags actionTags = new PortActionTags();
        [SerializeField, Input] private PortBool ignoreShields = new PortBool();
        [Tooltip("If true will deal exactly the flat damage ignoring all modifiers except opponent shield.")]
        [SerializeField, Input] private PortBool dealLiteralFlatDamage = new PortBool();
        /// <summary>
        /// An unconnected port is allowed; the clamp in Resolve turns the resulting value into one
        /// hit.
        /// </summary>
        [ActionNodePortCanBeNull]
        [SerializeField, Input] private PortInteger numberOfTimesToHit = new PortInteger();

        public override ActionNodeBase Resolve(ActionNodeMethodParameters methodParams, WorldStateChanges worldStateChanges)
        {
            // Preview returns before any port is read, so no hit is applied.
            if (methodParams.isPreview) { return GetExitNode(); }

            if (methodParams.worldState == null)
            {
                Log.Warning(LogGroups.ActionStack, "Resolve called with a null world state, in non-preview mode");
                return GetExitNode();
            }
            
            AIActionIntentDB aiActionIntentDB = methodParams.worldState.GetAIActionIntentDB();

            WorldState.IReadonly worldStateRo = methodParams.worldStateRo;
            UnitCombatDB.IReadonly unitCombatDbRo = worldStateRo.GetUnitCombatDBRo();
            AbilityDB.IReadonly abilityDbRo = worldStateRo.GetAbilityDBRo();
            TotemDB.IReadonly totemDbRo = worldStateRo.GetTotemDBRo();
            WorldBoardDB.IReadonly worldBoardDbRo = worldStateRo.GetWorldBoardDBRo();

            // Parameters are built once, before the loop, so every hit uses the same amount,
            // target, owner and tags.
            if (!GetDamageHelperParams(methodParams, unitCombatDbRo, abilityDbRo, false, worldStateChanges, out DamageHelper.Params damageHelperParams))
            {
                return GetExitNode();
            }

            // Clamped to at least one: a value of 0 or -2 gives one hit, and 3 gives three calls
            // to DamageNode.
            int numberOfTimesToHit = System.Math.Max(GetPortInteger(nameof(this.numberOfTimesToHit), methodParams), 1);
            for (int i = 0; i < numberOfTimesToHit; ++i)
            {
                // Each call gets the same writable state and change list, so later hits are
                // applied after the changes from earlier hits.
                DamageHelper.DamageNode(
                    damageHelperParams,
                    methodParams.playerRecordUpdateParams,
                    aiActionIntentDB,
                    unitCombatDbRo,
                    totemDbRo,
                    worldBoardDbRo,
                    methodParams.worldEngine,
                    methodParams.worldState,
                    methodParams.assetLibrary,
                    worldStateChanges
                );
            }

            return GetExitNode();
        }

        /// <summary>
        /// Reports one hit's damage only; numberOfTimesToHit is never read here, so a three-hit
        /// node shows the amount of one hit.
        /// </summary>
        public override ActionNodeBase CollectDamage(ActionState.IReadonly actionState, ActionData actionData, bool tooltipOnly, WorldState.IReadonly worldStateRo, AssetLibrary assetLibrary,
            out int baseDamageAmount, out int buffedDamageAmount, out int finalDamageAmount, out bool ignoresShields)
        {
            UnitCombatDB.IReadonly unitCombatDbRo = worldStateRo.GetUnitCombatDBRo();
            AbilityDB.IReadonly abilityDbRo = worldStateRo.GetAbilityDBRo();

            // The outputs start at zero and false, which is what callers see if the parameter
            // build fails.
            baseDamageAmount = 0;
            buffedDamageAmount = 0;
            finalDamageAmount = 0;
            ignoresShields = false;

            // Only read-only state and the asset library are given, with two arguments null, so
            // ports resolve as they do in Resolve.
            ActionNodeMethodParameters methodParams = new ActionNodeMethodParameters(actionState, actionData, null,
                null, worldStateRo, assetLibrary);

            // A null change list goes into the parameters, so nothing can be queued while
            // computing the figures.
            if (!GetDamageHelperParams(methodParams, unitCombatDbRo, abilityDbRo, tooltipOnly, null, out DamageHelper.Params damageHelperParams))
            {
                return GetExitNode();
            }

            DamageResult damageResult = DamageHelper.GetDamage(damageHelperParams);
            baseDamageAmount = damageResult.BaseDamageAmount;
            buffedDamageAmount = damageResult.BuffedDamageAmount;
            finalDamageAmount = damageResult.FinalDamageAmount;
            // Mirrors the ignoreShields port value as read by the parameter builder.
            ignoresShields = damageHelperParams.ignoreShield;

            return GetExitNode();
        }

        /// <summary>
        /// Gathers the flat-damage inputs into one DamageHelper.Params; the only failure is a
        /// missing ActionData for the action's GUID.
        /// </summary>
        private bool GetDamageHelperParams(ActionNodeMethodParameters methodParams, UnitCombatDB.IReadonly unitCombatDbRo, AbilityDB.IReadonly abilityDbRo, bool previewOnly, WorldStateChanges worldStateChanges, out DamageHelper.Params value)
        {
            // Set first because an out parameter must be assigned before the early false return.
            value = default;

            // The port value goes in unchanged as flatAmount; no clamp is applied here, so a 0
            // amount reaches DamageHelper as 0.
            int amount = GetPortInteger(nameof(this.amount), methodParams);

            int additionalCritDamage = GetPortInteger(nameof(this.additionalCritDamage), methodParams);

            bool ignoreGodMode = GetPortBool(nameof(this.ignoreGodMode), methodParams);

            EntityHandle ownerEntityHandle = GetPortEntityHandle(nameof(this.ownerEntityHandle), methodParams);
            EntityHandle targetEntityHandle = GetPortEntityHandle(nameof(this.targetEntityHandle), methodParams);

            // With this set, the tooltip says only the opponent's shield still modifies the
            // amount; the flag is simply passed on in Params.
            bool dealLiteralFlatDamage = GetPortBool(nameof(this.dealLiteralFlatDamage), methodParams);

            bool ignoreShield = GetPortBool(nameof(this.ignoreShields), methodParams);

            // A fresh list is filled each call, so tags never build up across resolves.
            var matchingTags = new List<string>();
            GetPortActionTags(nameof(this.actionTags), methodParams, matchingTags);

            // The ActionData passed on is the asset library's copy looked up by GUID, not the
            // instance in methodParams. A miss is logged and stops the damage.
            if (!(methodParams.assetLibrary.TryGetData(methodParams.actionData.Guid, out ActionData actionData)))
            {
                Log.Error(LogGroups.GameData, "Unable to retrieve SharedSOs version of ActionData with guid: " + methodParams.actionData.Guid);
                return false;
            }

            // useFlatAmount selects flatAmount as the damage source. Stat GUID and percent fields
            // are left unset here, so they keep their defaults.
            value = new DamageHelper.Params
            {
                useFlatAmount = true,
                flatAmount = amount,
                ownerEntityHandle = ownerEntityHandle,
                targetEntityHandle = targetEntityHandle,
                allowCrit = true,
                allowDodge = true,
                allowDamageMult = true,
                allowOnHittingProc = true,
                ignoreGodMode = ignoreGodMode,
                matchingTags = matchingTags,
                unitCombatDbRo = unitCombatDbRo,
                abilityDbRo = abilityDbRo,
                dealLiteralFlatDamage = dealLiteralFlatDamage,
                additionalCritDamage = additionalCritDamage,
                ignoreShield = ignoreShield,
                worldEngine = methodParams.worldEngine,
                worldState = methodParams.worldState,
                worldStateRo = methodParams.worldStateRo,
                worldStateChanges = worldStateChanges,
                assetLibrary = methodParams.assetLibrary,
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
