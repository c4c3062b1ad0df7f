/*
 * Exposes the caster entity and the equipment inventory handed to an equipment modification as two
 * output ports, read straight from methodParams on each request. Port names are matched against
 * the field names via nameof. Any other name yields the invalid entity or invalid inventory handle
 * rather than null.
 */
using FixedPointy;
using LansaLix;
using LansaLix.Ares.WorldHandle;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.SharedSOs.SetupNodes;

[NodeTint("#A0A000")]
[DisallowMultipleNodes]
public class ActionNodeEquipmentModificationParams : ActionNodeBase,
    IActionNodeEntityHandle, IActionNodeInventoryHandle
{
    public override string GetDescription()
    {
        return $"Provides access to passed-in equipment modification data";
    }
    
    /// <summary>
    /// An unrecognised port returns EntityHandle.InvalidEntity, a value to test for rather than a
    /// null.
    /// </summary>
    public EntityHandle GetEntityHandle(string portName, ActionNodeMethodParameters methodParams)
    {
        switch (portName)
        {
            case nameof(casterEntityHandle):
                return methodParams.casterEntityHandle;
            default:
                return EntityHandle.InvalidEntity;
        }
    }
    
    /// <summary>
    /// An unrecognised port returns Handle&lt;Inventory&gt;.Invalid.
    /// </summary>
    public Handle<Inventory> GetInventoryHandle(string portName, ActionNodeMethodParameters methodParams)
    {
        switch (portName)
        {
            case nameof(equipmentHandle):
                return methodParams.equipmentHandle;
            default:
                return Handle<Inventory>.Invalid;
        }
    }
    
    [Output(connectionType = ConnectionType.Multiple), SerializeField] PortEntityHandle casterEntityHandle = new PortEntityHandle();
    [Output(connectionType = ConnectionType.Multiple), SerializeField] PortInventoryHandle equipmentHandle = new PortInventoryHandle();
}
