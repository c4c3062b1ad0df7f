/*
 * Fixed-point vector graph node that returns a unit's position from the world board database. It
 * falls back to FixVec2.Zero for wrong ports, preview evaluation, a missing world state, and
 * invalid handles. The last two cases are also logged.
 */
using FixedPointy;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.SharedSOs.UnitNodes
{
    [Node.CreateNodeMenu("UnitNodes", "Get Unit Position", tint = "#A000A0", about = "Returns the unit's position for use in the action stack")]
    [Node.NodeWidth(250)]
    [Node.NodeTint("#A000A0")]
    public sealed class GetUnitPositionNode : ActionNodeBase, IActionNodeFixVec2
    {
        public override string GetDescription()
        {
            return "Get the unit's position.";
        }
        
        [SerializeField, Node.Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Multiple, Node.TypeConstraint.Strict, connectionType = Node.ConnectionType.Override)] private PortEntityHandle unitEntityHandle = new();

        [SerializeField, Node.Output(Node.ShowBackingValue.Never, Node.ConnectionType.Multiple, Node.TypeConstraint.Strict, connectionType = Node.ConnectionType.Multiple)] private PortFixVec2 unitPosition = new();

        public FixVec2 GetFixVec2(string portName, ActionNodeMethodParameters methodParams)
        {
            // The port name is compared through nameof, so renaming the field keeps the check in
            // step with it.
            if (portName != nameof(unitPosition))
            {
                return FixVec2.Zero;
            }
            // In preview mode, zero is returned before any world state is read.
            if (methodParams.isPreview)
            {
                return FixVec2.Zero;
            }
            // The null check is on worldState, while the position is later read through
            // worldStateRo.
            if (methodParams.worldState == null)
            {
                Log.Warning(LogGroups.ActionStack, "Resolve called with a null world state, in non-preview mode");
                return FixVec2.Zero;
            }

            var entity = GetPortEntityHandle(nameof(unitEntityHandle), methodParams);
            if (entity.IsInvalid)
            {
                // The assert message includes the ability's DebugName through a null-conditional,
                // so null ability data does not break the message. actionData is dereferenced
                // directly.
                Log.Assert(LogGroups.Gameflow, false, "Invalid entity handle in GetPositionNode. Ability: " + methodParams.abilityData?.DebugName + ", Action" + methodParams.actionData.DebugName);
                return FixVec2.Zero;
            }
        
            WorldState.IReadonly worldState = methodParams.worldStateRo;
            return worldState.GetWorldBoardDBRo().GetEntityPosition(entity);
        }
    }
}
