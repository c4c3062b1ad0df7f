// Stand-ins for the simulation engine's helpers (not rebuilt here): plain reads and writes of the
// stand-in databases, with no game rules of their own.
using System.Collections.Generic;
using FixedPointy;
using LansaLix.Ares.WorldHandle;
using LansaLix.SharedDataLoader;

namespace LansaLix.Ares
{
    public static partial class UnitCombatDBHelper
    {
        public static int GetUnitMaxHealth(EntityHandle unit, UnitCombatDB.IReadonly unitCombatDB)
        {
            return unitCombatDB.GetFunctionalStat(unit, StatDataGuids.MaxHealth);
        }

        public static bool GetUnitIsPlayer(UnitCombatDB.IReadonly unitCombatDB, EntityHandle unit, out string playerId)
        {
            playerId = unitCombatDB.GetPlayerId(unit);
            return !string.IsNullOrEmpty(playerId);
        }

        public static bool GetUnitIsPlayer(UnitCombatDB.IReadonly unitCombatDB, EntityHandle unit) => GetUnitIsPlayer(unitCombatDB, unit, out _);

        public static HpEnergyShield GetHpEnergyShieldStats(EntityHandle unit, UnitCombatDB.IReadonly unitCombatDB)
        {
            return new HpEnergyShield
            {
                hp = unitCombatDB.GetFunctionalStat(unit, StatDataGuids.Health),
                maxHp = GetUnitMaxHealth(unit, unitCombatDB),
                energyShield = unitCombatDB.GetFunctionalStat(unit, StatHelper.EnergyShieldStatDataGuid),
            };
        }
    }

    public static partial class DamageHelper
    {
        /// <summary>The hit points that are the given percent of max health, rounded down.</summary>
        public static int GetHpFromPercent(Fix percent, int maxHealth)
        {
            return (int)(percent * (Fix)maxHealth / (Fix)100);
        }

        public static void HealUnitToFull(EntityHandle unit, GameplayChangeContext context, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
            UnitCombatDB unitCombatDB = worldState.GetUnitCombatDB();
            unitCombatDB.SetStat(unit, StatDataGuids.Health, UnitCombatDBHelper.GetUnitMaxHealth(unit, unitCombatDB));
        }

        /// <summary>Stuns are status effects of the simulation; none is kept here.</summary>
        public static void ClearStun(EntityHandle unit, GameplayChangeContext context, WorldEngine worldEngine, WorldState worldState, WorldStateChanges worldStateChanges, AssetLibrary assetLibrary)
        {
        }

        /// <summary>Boss phases are the simulation's AI; nothing changes here.</summary>
        public static void TransitionToNewPhase(EntityHandle unit, WorldEngine worldEngine, WorldState worldState, WorldStateChanges worldStateChanges, AssetLibrary assetLibrary, AIPhase phase, UnitData unitData)
        {
        }
    }

    public static partial class StatHelper
    {
        public const string EnergyShieldStatDataGuid = "A3xbQ1as";

        /// <summary>The stat the stand-in keeps a unit's XP in.</summary>
        public const string XpStatDataGuid = "xpTotal1";

        public static void ModifyStatDelta(EntityHandle unit, string statDataGuid, int delta, GameplayChangeContext context, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
            UnitCombatDB unitCombatDB = worldState.GetUnitCombatDB();
            unitCombatDB.SetStat(unit, statDataGuid, unitCombatDB.GetRawStat(unit, statDataGuid) + delta);
        }

        public static void ModifyStatAbsolute(EntityHandle unit, string statDataGuid, int value, GameplayChangeContext context, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
            worldState.GetUnitCombatDB().SetStat(unit, statDataGuid, value);
        }

        /// <summary>
        /// Adds the multiplied XP. The deduction of boosted XP is the simulation's rule, so none is
        /// taken here and there is no boosted bonus.
        /// </summary>
        public static void AddXpWithBoostedDeduction(EntityHandle unit, int xpReward, int multipliedXpReward, LevelingHelper.GrantXpReason reason, GameplayChangeContext context,
            WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges, out int boostedXpBonus, bool isOffline)
        {
            boostedXpBonus = 0;
            ModifyStatDelta(unit, XpStatDataGuid, multipliedXpReward, context, worldEngine, worldState, assetLibrary, worldStateChanges);
        }
    }

    public static partial class StatusEffectHelper
    {
        public static void AddStatusEffect(EntityHandle target, EntityHandle source, int stackCount, int duration, EntityHandle combatZone, StatusEffectData statusEffectData,
            object sourceAction, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges, bool isEnemy = false)
        {
            StatusEffectDB statusEffectDB = worldState.GetStatusEffectDB();
            statusEffectDB.SetNumStacks(target, statusEffectData.Guid, statusEffectDB.GetNumStacks(target, statusEffectData.Guid) + stackCount);
        }

        public static void AddStatusEffect(EntityHandle target, EntityHandle source, int stackCount, string statusEffectDataGuid, object sourceAction,
            out Handle<StatusEffect> statusEffect, out bool added, out int stacksAdded, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
            StatusEffectDB statusEffectDB = worldState.GetStatusEffectDB();
            statusEffectDB.SetNumStacks(target, statusEffectDataGuid, statusEffectDB.GetNumStacks(target, statusEffectDataGuid) + stackCount);
            statusEffect = new Handle<StatusEffect>((int)CoreCRC.GenerateCRC(statusEffectDataGuid));
            added = true;
            stacksAdded = stackCount;
        }

        public static void AddStatusEffectForEquipment(EntityHandle target, EntityHandle source, EntityHandle equipment, int stackCount, int duration, EntityHandle combatZone,
            StatusEffectData statusEffectData, object sourceAction, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
            AddStatusEffect(target, source, stackCount, duration, combatZone, statusEffectData, sourceAction, worldEngine, worldState, assetLibrary, worldStateChanges);
        }

        public static void RemoveAllStatusEffects(EntityHandle unit, List<RemovedStatusEffectInfo> removed, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
            foreach (var (statusEffectDataGuid, stacks) in worldState.GetStatusEffectDB().RemoveAll(unit))
                removed.Add(new RemovedStatusEffectInfo { statusEffectState = new StatusEffectState { StatusDataId = statusEffectDataGuid }, stacksRemoved = stacks });
        }

        /// <summary>Player records are the backend's; none is kept here.</summary>
        public static void ApplyAllStatusEffectStacksForAllPlayerRecords(EntityHandle unit, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
        }

        /// <summary>The whole part of the rate, and one more with the chance of its fraction.</summary>
        public static int RollNumSuffixesToApply(Fix rate, RNG rng)
        {
            int whole = (int)rate;
            return whole + (rng.NextFix() < rate - (Fix)whole ? 1 : 0);
        }

        /// <summary>An index below count not rolled yet (any, once all are), recorded as rolled.</summary>
        public static int RollRandomSuffix(int count, List<int> rolledIndices, RNG rng)
        {
            int index = rng.Next(count);
            for (int i = 0; i < count && rolledIndices.Contains(index); i++)
                index = (index + 1) % count;
            rolledIndices.Add(index);
            return index;
        }
    }
}
