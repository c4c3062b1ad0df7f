// Stand-in for the simulation's record of world-state changes (not rebuilt here): the changes the
// project's code raises, kept in order as plain data.
using System.Collections.Generic;
using FixedPointy;

namespace LansaLix.Ares
{
    public sealed partial class WorldStateChanges
    {
        private readonly List<WorldStateChange> changes = new List<WorldStateChange>();

        public IReadOnlyList<WorldStateChange> WorldStateChangesListRo => changes;

        public void Add(WorldStateChange change) => changes.Add(change);
    }

    public abstract record WorldStateChange;

    public sealed partial record WorldStateChangeUnitAdded(UnitData UnitData, EntityHandle Unit, EntityHandle CombatZone, CharacterClassType CharacterClassType, Team Team,
        FixVec2 SpawnPosition, FixVec2 InitialPosition, Fix Rotation, Fix TargetingRadius, Fix MovementRadius, string AIState, HpEnergyShield HpEnergyShield,
        FixColor3 BodyTint, HairTints HairTints, IEnumerable<CharacterFaceDecalPlacement> FaceDecals, bool IsInitialWave, bool Prespawn) : WorldStateChange;
    public sealed record WorldStateChangeUnitRespawned(EntityHandle Unit, EntityHandle CombatZone, Team Team, bool IsInActiveCombat, CharacterClassType CharacterClassType,
        string AIState, HpEnergyShield HpEnergyShield, GameplayChangeContext Context) : WorldStateChange;
    public sealed record WorldStateChangeUnitRemoved(EntityHandle Unit) : WorldStateChange;
    public sealed record WorldStateChangePlayerSaveDisable(EntityHandle unitEntHandle) : WorldStateChange;
    public sealed record WorldStateChangeModifyHpEnergyShieldStat(EntityHandle Unit, Team Team, bool IsInActiveCombat, HpEnergyShield HpEnergyShield, GameplayChangeContext Context) : WorldStateChange;
    public sealed record WorldStateChangeCombatPlayerRecentered(EntityHandle Unit, FixVec2 Position) : WorldStateChange;
    public sealed record WorldStateChangeEnemyTeamTurnSubphaseBegin(EntityHandle CombatZone) : WorldStateChange;
    public sealed record WorldStateChangeEnemyTeamTurnSubphaseEnd(EntityHandle CombatZone) : WorldStateChange;
    public sealed record WorldStateChangeEnemyUnitTurnSubphaseBegin(EntityHandle CombatZone, EntityHandle Unit, bool SkipsPauseOnAction) : WorldStateChange;
    public sealed record WorldStateChangeEnemyUnitTurnSubphaseEnd(EntityHandle CombatZone, EntityHandle Unit) : WorldStateChange;

    /// <summary>
    /// A chat line for the players, or for one entity when the target is valid.
    /// </summary>
    public sealed record WorldStateChangeChat(string Text, EntityHandle TargetEntityHandle) : WorldStateChange;

    /// <summary>
    /// A chat line for debugging, not localized.
    /// </summary>
    public sealed record WorldStateChangeDebugChat(string Text, EntityHandle TargetEntityHandle) : WorldStateChange;
}
