/*
 * A node that takes a pickup entity handle on its input port and outputs the unit that created
 * that pickup. The creator is looked up in the read-only pickup database, and a failed lookup is
 * logged and reported as InvalidEntity.
 */
using LansaLix;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.UnitNodes
{
    [Node.NodeTint("#A000A0"), Node.NodeWidth(250)]
    public sealed class GetPickupCreatorUnitNode : ActionNodeBase, IActionNodeEntityHandle
    {
        [Input(connectionType: ConnectionType.Override), SerializeField]
        private PortEntityHandle pickupHandle = new();

        [Output(ShowBackingValue.Never, ConnectionType.Multiple, TypeConstraint.Strict), SerializeField]
        private PortEntityHandle creatorUnitHandle = new();
        
        public override string GetDescription()
        {
            return "Get the pickup's creator unit.";
        }

        public EntityHandle GetEntityHandle(string portName, ActionNodeMethodParameters methodParams)
        {
            // The database is fetched before the port check, so this lookup also runs for port
            // names that end up unmatched.
            PickupDB.IReadonly pickupDbRo = methodParams.worldStateRo.GetPickupDBRo();

            switch (portName)
            {
                case nameof(creatorUnitHandle):
                    // The input value is resolved through the base-class helper. The local
                    // variable has the same name as the field, so this.pickupHandle is written
                    // inside nameof to name the port field.
                    EntityHandle pickupHandle = GetPortEntityHandle(nameof(this.pickupHandle), methodParams);
                    // An invalid or unknown pickup handle lands here too. It is logged as a
                    // warning rather than asserted, and InvalidEntity is returned.
                    if (!pickupDbRo.TryGetCreatorUnitHandle(pickupHandle, out EntityHandle creatorUnitEntityHandle))
                    {
                        Log.Warning(LogGroups.Gameplay, $"Unable to get creator unit for pickup: {pickupHandle}");
                        creatorUnitEntityHandle = EntityHandle.InvalidEntity;
                    }

                    return creatorUnitEntityHandle;
            }

            return EntityHandle.InvalidEntity;
        }
    }
}
