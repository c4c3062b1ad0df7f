// Stand-in for the simulation engine's part of CombatEngineHelper (not rebuilt here): the engine's
// call into a combat zone's turn phase, which hands the enemies' turn start and turn to the
// project's phases.
using LansaLix.SharedDataLoader;

namespace LansaLix.Ares
{
    public static partial class CombatEngineHelper
    {
        public static void ExecuteTurnPhase(TurnPhase turnPhase, int turnIndex, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary,
            WorldStateChanges worldStateChanges, EntityHandle combatZoneEntityHandle)
        {
            switch (turnPhase)
            {
                case TurnPhase.EnemyTurnStart:
                    ExecuteTurnPhaseStartEnemyTurn(turnIndex, worldEngine, worldState, assetLibrary, worldStateChanges, combatZoneEntityHandle);
                    break;
                case TurnPhase.EnemyTurn:
                    ExecuteTurnPhaseEnemyTurn(turnIndex, worldEngine, worldState, assetLibrary, worldStateChanges, combatZoneEntityHandle, assetLibrary.GetOrLoadGlobalGameData());
                    break;
            }
        }
    }
}
