// Stand-in for the simulation's CombatZoneDB (not rebuilt here): the combat zones, their fence
// radius and the combat state of each zone in combat.
using System.Collections.Generic;
using FixedPointy;

namespace LansaLix.Ares
{
    /// <summary>
    /// Stand-in for the simulation's turn phases, the ones named in the tree.
    /// </summary>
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

    public static class TurnPhaseExtensions
    {
        /// <summary>
        /// Combat runs from its start to its end; before it starts nobody is in combat.
        /// </summary>
        public static bool IsCombatActive(this TurnPhase turnPhase) => turnPhase > TurnPhase.PreCombat;

        public static bool IsPlayerTurn(this TurnPhase turnPhase) => turnPhase is TurnPhase.PlayerTurnStart or TurnPhase.PlayerTurn or TurnPhase.PlayerTurnEnd;
    }

    public interface ITurnPhaseStateMachineRo
    {
        int GetCurrentTurn();
        TurnPhase GetCurrentTurnPhase();
    }

    /// <summary>
    /// Stand-in for the simulation's combat state of a zone: the turn phase it is in.
    /// </summary>
    public sealed class CombatState : CombatState.IReadonly, ITurnPhaseStateMachineRo
    {
        private readonly TurnPhase currentTurnPhase;
        private readonly int currentTurn;

        public CombatState(TurnPhase setCurrentTurnPhase, int setCurrentTurn = 0)
        {
            currentTurnPhase = setCurrentTurnPhase;
            currentTurn = setCurrentTurn;
        }

        public ITurnPhaseStateMachineRo GetTurnPhaseStateMachineRo() => this;
        public TurnPhase GetCurrentTurnPhase() => currentTurnPhase;
        public int GetCurrentTurn() => currentTurn;

        public interface IReadonly
        {
            ITurnPhaseStateMachineRo GetTurnPhaseStateMachineRo();
        }
    }

    /// <summary>
    /// Stand-in for the simulation's combat-zone radii.
    /// </summary>
    public static class CombatZone
    {
        public enum CombatZoneRadius
        {
            TriggerRadius,
        }
    }

    public sealed partial class CombatZoneDB : CombatZoneDB.IReadonly
    {
        private readonly List<EntityHandle> combatZones = new List<EntityHandle>();
        private readonly Dictionary<EntityHandle, Fix> fenceRadii = new Dictionary<EntityHandle, Fix>();
        private readonly Dictionary<EntityHandle, CombatState> combatStates = new Dictionary<EntityHandle, CombatState>();

        public void AddCombatZone(EntityHandle combatZone, Fix fenceRadius)
        {
            combatZones.Add(combatZone);
            fenceRadii[combatZone] = fenceRadius;
        }

        public void SetCombatState(EntityHandle combatZone, CombatState combatState) => combatStates[combatZone] = combatState;

        public IReadOnlyList<EntityHandle> GetCombatZones() => combatZones;
        public Fix GetFenceRadius(EntityHandle combatZone) => fenceRadii.TryGetValue(combatZone, out Fix radius) ? radius : Fix.Zero;

        public bool TryGetCombatStateRo(EntityHandle combatZone, out CombatState.IReadonly combatState)
        {
            bool found = combatStates.TryGetValue(combatZone, out CombatState state);
            combatState = state;
            return found;
        }

        public EntityHandle GetFirstActiveCombatZone()
        {
            foreach (EntityHandle combatZone in combatZones)
            {
                if (combatStates.TryGetValue(combatZone, out CombatState state) && state.GetCurrentTurnPhase().IsCombatActive())
                    return combatZone;
            }
            return EntityHandle.InvalidEntity;
        }

        public partial interface IReadonly
        {
            IReadOnlyList<EntityHandle> GetCombatZones();
            Fix GetFenceRadius(EntityHandle combatZone);
            bool TryGetCombatStateRo(EntityHandle combatZone, out CombatState.IReadonly combatState);
            EntityHandle GetFirstActiveCombatZone();
        }
    }
}
