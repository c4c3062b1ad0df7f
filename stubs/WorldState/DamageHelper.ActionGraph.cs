// Stand-in for the simulation engine's damage rules (not rebuilt here): crits, dodges, damage
// multipliers, shields and procs are not applied, so a hit deals its base amount, which is the flat
// amount, or else percent1 percent of the owner's stat, rounded down.
using System;
using System.Collections.Generic;
using LansaLix.SharedDataLoader;

namespace LansaLix.Ares
{
    public struct DamageResult
    {
        public int BaseDamageAmount;
        public int BuffedDamageAmount;
        public int FinalDamageAmount;
    }

    public static partial class DamageHelper
    {
        public struct Params
        {
            public bool useFlatAmount;
            public int flatAmount;
            public int percent1;
            public int percent2;
            public string statDataGuid;
            public EntityHandle ownerEntityHandle;
            public EntityHandle targetEntityHandle;
            public bool allowCrit;
            public bool allowDodge;
            public bool allowDamageMult;
            public bool allowOnHittingProc;
            public bool ignoreGodMode;
            public bool ignoreShield;
            public bool dealLiteralFlatDamage;
            public int additionalCritDamage;
            public List<string> matchingTags;
            public UnitCombatDB.IReadonly unitCombatDbRo;
            public AbilityDB.IReadonly abilityDbRo;
            public WorldEngine worldEngine;
            public WorldState worldState;
            public WorldState.IReadonly worldStateRo;
            public WorldStateChanges worldStateChanges;
            public AssetLibrary assetLibrary;
            public ActionData actionData;
            public AbilityData abilityData;
            public EntityHandle abilityInUseHandle;
            public EntityHandle parentAbilityInUseHandle;
            public StatusEffectData statusEffectData;
            public ILootable lootableData;
        }

        public static DamageResult GetDamage(Params damageParams)
        {
            int amount = damageParams.useFlatAmount
                ? damageParams.flatAmount
                : GetHpFromPercent(damageParams.percent1, damageParams.unitCombatDbRo.GetFunctionalStat(damageParams.ownerEntityHandle, damageParams.statDataGuid));
            return new DamageResult { BaseDamageAmount = amount, BuffedDamageAmount = amount, FinalDamageAmount = amount };
        }

        /// <summary>
        /// Takes the hit's damage off the target's health, down to 0.
        /// </summary>
        public static void DamageNode(Params damageParams, PlayerRecordUpdateParams playerRecordUpdateParams, AIActionIntentDB aiActionIntentDB,
            UnitCombatDB.IReadonly unitCombatDbRo, TotemDB.IReadonly totemDbRo, WorldBoardDB.IReadonly worldBoardDbRo, WorldEngine worldEngine,
            WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
            int health = unitCombatDbRo.GetFunctionalStat(damageParams.targetEntityHandle, StatDataGuids.Health);
            int damage = GetDamage(damageParams).FinalDamageAmount;
            worldState.GetUnitCombatDB().SetStat(damageParams.targetEntityHandle, StatDataGuids.Health, Math.Max(health - damage, 0));
        }
    }
}
