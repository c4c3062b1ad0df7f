/*
 * A node that reads a pickup entity handle from its input and outputs how many turns have passed
 * since that pickup spawned, using the read-only pickup database. Every failure path logs a
 * warning and returns -1.
 */
using LansaLix;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.UnitNodes
{
    [Node.NodeTint("#A000A0"), Node.NodeWidth(250)]
    public sealed class GetPickupTurnCountSinceSpawnedNode : ActionNodeBase, IActionNodeInteger
    {
        [Input(connectionType: ConnectionType.Override), SerializeField]
        private PortEntityHandle pickupHandle = new();

        [Output(ShowBackingValue.Never, ConnectionType.Multiple, TypeConstraint.Strict), SerializeField]
        private PortInteger turnCountSinceSpawned = new();
        
        public override string GetDescription()
        {
            return "Get the pickup's turn count since it was spawned.";
        }

        public int GetInteger(string portName, ActionNodeMethodParameters methodParams)
        {
            PickupDB.IReadonly pickupDbRo = methodParams.worldStateRo.GetPickupDBRo();

            // -1 is the sentinel for every failure in this method, including a request for the
            // wrong port.
            if (portName != nameof(turnCountSinceSpawned))
            {
                return -1;
            }

            EntityHandle pickupHandle = GetPortEntityHandle(nameof(this.pickupHandle), methodParams);
            // An invalid handle is rejected before the database is queried for it. The same check
            // also catches handles the database has no entry for.
            if (pickupHandle.IsInvalid || !pickupDbRo.GetHasEntity(pickupHandle))
            {
                Log.Warning(LogGroups.Gameplay, $"Unable to get turn count since spawned for pickup: {pickupHandle} in action {methodParams.actionData.DebugName}. PickupDb has no record");
                return -1;
            }

            // Even when the entity exists, the turn count can still be unavailable. That case gets
            // its own warning text so it can be told apart from a missing record.
            if (!pickupDbRo.TryGetTurnCountSinceSpawned(pickupHandle, out int turnCount))
            {
                Log.Warning(LogGroups.Gameplay, $"Unable to get turn count since spawned for pickup: {pickupHandle} in action {methodParams.actionData.DebugName}");
                return -1;
            }

            return turnCount;
        }
    }
}
