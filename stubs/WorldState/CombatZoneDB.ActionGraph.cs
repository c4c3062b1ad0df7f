// Stand-in for the simulation engine's combat zone database and its combat states (not rebuilt here):
// the reads of the action-graph nodes. Nothing here starts a combat, so there is no active zone.
namespace LansaLix.Ares
{
    public sealed partial class CombatZoneDB : CombatZoneDB.IReadonly
    {
        public EntityHandle GetFirstActiveCombatZone() => EntityHandle.InvalidEntity;

        public bool TryGetCombatStateRo(EntityHandle combatZone, out CombatState.IReadonly combatState)
        {
            combatState = null;
            return false;
        }

        public partial interface IReadonly
        {
            EntityHandle GetFirstActiveCombatZone();
            bool TryGetCombatStateRo(EntityHandle combatZone, out CombatState.IReadonly combatState);
        }
    }

    public sealed partial class CombatState
    {
        public partial interface IReadonly
        {
            ITurnPhaseStateMachineRo GetTurnPhaseStateMachineRo();
        }
    }

    public interface ITurnPhaseStateMachineRo
    {
        int GetCurrentTurn();
        TurnPhase GetCurrentTurnPhase();
    }

    public enum TurnPhase
    {
        INITIAL = 0,
        PreCombat,
        CombatInit,
        PlayerTurnStart,
        PlayerTurn,
        PlayerTurnEnd,
        EnemyTurnStart,
        EnemyTurn,
    }

    public static partial class TurnPhaseExtensions
    {
        public static bool IsPlayerTurn(this TurnPhase turnPhase) => turnPhase is TurnPhase.PlayerTurnStart or TurnPhase.PlayerTurn or TurnPhase.PlayerTurnEnd;
    }

    public static partial class CombatZoneDBHelper
    {
        /// <summary>
        /// True when the unit's combat zone has a combat going on.
        /// </summary>
        public static bool IsInActiveCombat(EntityHandle unit, UnitCombatDB.IReadonly unitCombatDbRo, CombatZoneDB.IReadonly combatZoneDbRo)
        {
            EntityHandle combatZone = unitCombatDbRo.GetCombatZoneEntityHandle(unit);
            return combatZone.IsValid && combatZoneDbRo.TryGetCombatStateRo(combatZone, out _);
        }
    }
}
