/*
 * Returns the board position of the unit on port unitEntityHandle for port "unitPosition", read
 * from the world board database. Each early exit returns FixVec2.Zero: another port name, preview
 * mode, a null world state, or an invalid handle.
 */
using FixedPointy;
using UnityEngine;

namespace LansaLix.Ares.UnitNodes
{
    [XNode.Node.NodeTint("#A000A0"), XNode.Node.NodeWidth(250)]
    public sealed class GetUnitPositionNode : ActionNodeBase, IActionNodeFixVec2
    {
        public override string GetDescription()
        {
            return $"Get the unit's position.";
        }

        public FixVec2 GetFixVec2(string portName, ActionNodeMethodParameters methodParams)
        {
            if (portName != "unitPosition")
            {
                return FixVec2.Zero;
            }
            // Preview mode returns before the world state is checked, so previews never log the
            // null-state warning.
            if (methodParams.isPreview)
            {
                return FixVec2.Zero;
            }
            if (methodParams.worldState == null)
            {
                Log.Warning(LogGroups.ActionStack, $"Resolve called with a null world state, in non-preview mode");
                return FixVec2.Zero;
            }
            EntityHandle handle = GetPortEntityHandle("unitEntityHandle", methodParams);
            if (handle.IsInvalid)
            {
                // An invalid handle raises a gameflow assertion naming the ability, when there is
                // one, and the action, then falls back to zero.
                Log.Assert(LogGroups.Gameflow, false, $"Invalid entity handle in GetPositionNode. Ability: {methodParams.abilityData?.DebugName}, Action{methodParams.actionData.DebugName}");
                return FixVec2.Zero;
            }

            WorldBoardDB.IReadonly worldBoardRo = methodParams.worldStateRo.GetWorldBoardDBRo();

            FixVec2 returnVec = worldBoardRo.GetEntityPosition(handle);

            return returnVec;
        }

        [SerializeField, Input(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Override)] private PortEntityHandle unitEntityHandle = new();
        [SerializeField, Output(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Multiple)] private PortFixVec2 unitPosition = new();
    }
}
