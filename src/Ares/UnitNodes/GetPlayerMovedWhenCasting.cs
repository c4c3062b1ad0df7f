/*
 * Reports whether the entity on port playerUnitHandle, when present in the unit combat database,
 * moved while the current ability was played, and how far. GetBool answers true if the caster's
 * previous and new positions differ, or if either the ability data or the triggering ability data
 * has MovesToTarget set. GetFix returns the distance between those positions on port
 * "distanceMoved". Both methods return false or Fix.Zero when the handle is not in the combat
 * database.
 */
using FixedPointy;
using LansaLix.Ares.SharedSOs;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.UnitNodes
{
    [XNode.Node.NodeTint("#A000A0")]
    public sealed class GetPlayerMovedWhenCasting : ActionNodeBase, IActionNodeBool, IActionNodeFix
    {
        public override string GetDescription()
        {
            return "Checks if a player unit moved when playing the current ability.";
        }

        public bool GetBool(string portName, ActionNodeMethodParameters methodParams)
        {
            bool result = false;

            UnitCombatDB.IReadonly unitCombatDatabase = methodParams.worldStateRo.GetUnitCombatDBRo();
            EntityHandle handle = GetPortEntityHandle("playerUnitHandle", methodParams);

            // The distance is the magnitude of the previous position minus the new position. For
            // example, moving from (0,0) to (3,4) gives 5.
            Fix distanceMoved = (methodParams.casterPositionPrevious - methodParams.casterPositionNew).GetMagnitude();
            
            // Check if the handle is live in the combat db
            if (unitCombatDatabase.GetHasEntity(handle) && (distanceMoved != Fix.Zero || (methodParams.abilityData?.MovesToTarget ?? false) || (methodParams.triggeredByAbilityData?.MovesToTarget ?? false)))
            {
                // Null ability data counts as not moving to target through the "?? false"
                // fallbacks. The result is true only for a live handle plus at least one of the
                // three movement conditions.
                result = true;
            }

            return result;
        }

        public Fix GetFix(string portName, ActionNodeMethodParameters methodParams)
        {
            Fix result = Fix.Zero;
            
            // Check if the handle is live in the combat db
            UnitCombatDB.IReadonly unitCombatDatabase = methodParams.worldStateRo.GetUnitCombatDBRo();
            var handle = GetPortEntityHandle("playerUnitHandle", methodParams);
                
            if (unitCombatDatabase.GetHasEntity(handle))
            {
                if (portName == "distanceMoved")
                {
                    result = (methodParams.casterPositionPrevious - methodParams.casterPositionNew).GetMagnitude();
                }
            }

            return result;
        }

        [SerializeField, Input(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Override)] private PortEntityHandle playerUnitHandle = new();
        [SerializeField, Output(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Multiple)] private PortFix distanceMoved = new();
    }
}
