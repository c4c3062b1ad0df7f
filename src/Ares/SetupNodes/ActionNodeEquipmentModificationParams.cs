/*
 * A one-per-graph node that gives the graph the two handles supplied for an equipment
 * modification: the caster entity and the equipment inventory. Each getter forwards the matching
 * field of methodParams when the port name is recognised.
 */
using LansaLix.Ares.WorldHandle;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.SetupNodes
{
    [Node.NodeTint("#A0A000"), Node.DisallowMultipleNodes(1)]
    public class ActionNodeEquipmentModificationParams : ActionNodeBase, IActionNodeEntityHandle, IActionNodeInventoryHandle
    {
        [Output(connectionType: ConnectionType.Multiple), SerializeField] private PortEntityHandle casterEntityHandle = new();
        [Output(connectionType: ConnectionType.Multiple), SerializeField] private PortInventoryHandle equipmentHandle = new();

        public override string GetDescription()
        {
            return "Provides access to passed-in equipment modification data";
        }

        public EntityHandle GetEntityHandle(string portName, ActionNodeMethodParameters methodParams)
        {
            // Only "casterEntityHandle" is served. Any other name gives
            // EntityHandle.InvalidEntity, which callers can detect through its validity check.
            return portName switch
            {
                "casterEntityHandle" => methodParams.casterEntityHandle,
                _ => EntityHandle.InvalidEntity,
            };
        }

        public Handle<Inventory> GetInventoryHandle(string portName, ActionNodeMethodParameters methodParams)
        {
            // A name other than "equipmentHandle" returns Handle<Inventory>.Invalid rather than
            // null, because the handle is a value returned by a property and not an object
            // reference.
            return portName switch
            {
                "equipmentHandle" => methodParams.equipmentHandle,
                _ => Handle<Inventory>.Invalid,
            };
        }
    }
}
