/*
 * Reads turn information for one combat zone from the read-only world state and offers it on three
 * output ports: the turn index, the turn phase and a player-turn flag. Each getter first checks
 * the requested port name. It then resolves the zone handle from the input port and looks the zone
 * up in the combat zone DB on every call, so no result is cached. A missing zone is logged as an
 * error and gives -1 or TurnPhase.INITIAL.
 */
using UnityEngine;
using XNode;

using Node = XNode.Node;

namespace LansaLix.Ares.CombatZoneNodes
{
    [NodeTint("#A000A0")]
    [NodeWidth(250)]
    public sealed class GetCombatZoneCurrentTurnNode : ActionNodeBase, IActionNodeInteger, IActionNodeTurnPhase, IActionNodeBool
    {
        /// <summary>
        /// The string port names used in the lookups below match these field names, so a renamed
        /// field no longer matches its lookup.
        /// </summary>
        [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override), SerializeField]
        private PortEntityHandle combatZoneHandle = new PortEntityHandle();

        [Output(backingValue = ShowBackingValue.Never, connectionType = ConnectionType.Multiple), SerializeField]
        private PortInteger currentTurnIndex = new PortInteger();

        [Output(backingValue = ShowBackingValue.Never, connectionType = ConnectionType.Multiple), SerializeField]
        private PortTurnPhase currentTurnPhase = new PortTurnPhase();

        [Output(backingValue = ShowBackingValue.Never, connectionType = ConnectionType.Multiple), SerializeField]
        private PortBool isPlayerTurn = new PortBool();

        public override string GetDescription()
        {
            return $"Get the current turn index for the target combat zone.";
        }

        public int GetInteger(string portName, ActionNodeMethodParameters methodParams)
        {
            if (portName != "currentTurnIndex")
            {
                // This -1 and the missing-zone -1 below are the same value, so a caller cannot
                // tell a wrong port name from an absent combat zone.
                return -1;
            }

            // This local shadows the serialized port field of the same name and holds the handle
            // read through that port.
            EntityHandle combatZoneHandle = GetPortEntityHandle("combatZoneHandle", methodParams);

            if (methodParams.worldStateRo.GetCombatZoneDBRo().TryGetCombatStateRo(combatZoneHandle, out var combatStateRo))
            {
                ITurnPhaseStateMachineRo turnPhaseStateMachineRo = combatStateRo.GetTurnPhaseStateMachineRo();
                return turnPhaseStateMachineRo.GetCurrentTurn();
            }

            Log.Error(LogGroups.Gameplay, $"Could not find turn index: combat zone handle {combatZoneHandle} is not in the DB.");
            return -1;
        }

        public bool GetBool(string portName, ActionNodeMethodParameters methodParams)
        {
            bool value = false;
            if (portName == "isPlayerTurn")
            {
                // The flag comes from the phase, so for a missing zone it is whatever IsPlayerTurn
                // gives for TurnPhase.INITIAL, after the error is logged.
                value = GetTurnPhaseImpl(methodParams).IsPlayerTurn();
            }
            return value;
        }

        public TurnPhase GetTurnPhase(string portName, ActionNodeMethodParameters methodParams)
        {
            // INITIAL is the result both for a wrong port name and, through GetTurnPhaseImpl, for
            // a missing combat zone.
            TurnPhase value = TurnPhase.INITIAL;
            if (portName == "currentTurnPhase")
            {
                value = GetTurnPhaseImpl(methodParams);
            }
            return value;
        }

        /// <summary>
        /// This lookup is shared by GetBool and GetTurnPhase and repeats the DB query that
        /// GetInteger makes, so reading several ports queries the DB once per port.
        /// </summary>
        private TurnPhase GetTurnPhaseImpl(ActionNodeMethodParameters methodParams)
        {
            EntityHandle combatZoneHandle = GetPortEntityHandle("combatZoneHandle", methodParams);

            if (methodParams.worldStateRo.GetCombatZoneDBRo().TryGetCombatStateRo(combatZoneHandle, out var combatStateRo))
            {
                ITurnPhaseStateMachineRo turnPhaseStateMachineRo = combatStateRo.GetTurnPhaseStateMachineRo();
                return turnPhaseStateMachineRo.GetCurrentTurnPhase();
            }

            Log.Error(LogGroups.Gameplay, $"Could not find turn phase: combat zone handle {combatZoneHandle} is not in the DB.");
            return TurnPhase.INITIAL;
        }
    }
}
