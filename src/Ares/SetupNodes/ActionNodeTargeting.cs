/*
 * A one-per-graph node that gives the graph its targeting inputs: the target entity, the owning
 * caster entity and a target position. The values are copied straight from methodParams.
 */
using FixedPointy;

using LansaLix;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.SetupNodes
{
    [Node.NodeTint("#A0A000"), Node.DisallowMultipleNodes(1)]
    public sealed class ActionNodeTargeting : ActionNodeBase, IActionNodeEntityHandle, IActionNodeFixVec2
    {
        [Output(connectionType: ConnectionType.Multiple), SerializeField] private PortEntityHandle targetEntityHandle = new();
        [Output(connectionType: ConnectionType.Multiple), SerializeField] private PortEntityHandle ownerEntityHandle = new();
        [Output(connectionType: ConnectionType.Multiple), SerializeField] private PortFixVec2 targetPosition = new();

        public override string GetDescription()
        {
            return "Provides access to targeting parameters from AbilityData or other data that is using this graph";
        }

        public EntityHandle GetEntityHandle(string portName, ActionNodeMethodParameters methodParams)
        {
            // The owner port is backed by casterEntityHandle. Graphs that ask for the owner
            // therefore get the caster of the action.
            return portName switch
            {
                "targetEntityHandle" => methodParams.targetUnitHandle,
                "ownerEntityHandle" => methodParams.casterEntityHandle,
                _ => EntityHandle.InvalidEntity,
            };
        }

        public FixVec2 GetFixVec2(string portName, ActionNodeMethodParameters methodParams)
        {
            // An unmatched port name yields FixVec2.Zero. That is also a real position, so a
            // mistyped port is not distinguishable from a target at the origin.
            return portName switch
            {
                "targetPosition" => methodParams.targetPosition,
                _ => FixVec2.Zero,
            };
        }
    }
}
