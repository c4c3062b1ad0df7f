/*
 * Graph node that reports, for a unit present in the unit combat database, whether the caster
 * moved during the current ability. It also reports the move distance as a Fix. Both outputs
 * measure distance as the magnitude between the caster's previous and new positions, which are
 * supplied in the method parameters. The boolean also counts the move as having happened when the
 * ability, or the ability that triggered it, has MovesToTarget set.
 */
using FixedPointy;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.SharedSOs.UnitNodes
{
    /// <summary>
    /// The bool output says whether the caster moved during the current ability. The Fix output
    /// distanceMoved gives that distance.
    /// </summary>
    [Node.CreateNodeMenu("UnitNodes", "Get player moved when casting", tint = "#A000A0", about = "Checks if a player unit moved from its starting position when playing their current ability.")]
    [Node.NodeTint("#A000A0")]
    public sealed class GetPlayerMovedWhenCasting : ActionNodeBase, IActionNodeBool, IActionNodeFix
    {
        public override string GetDescription() {return "Checks if a player unit moved when playing the current ability."; }
		
        [SerializeField, Node.Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Multiple, Node.TypeConstraint.Strict, connectionType = Node.ConnectionType.Override)] private PortEntityHandle playerUnitHandle = new();

        [SerializeField, Node.Output(Node.ShowBackingValue.Never, Node.ConnectionType.Multiple, Node.TypeConstraint.Strict, connectionType = Node.ConnectionType.Multiple)] private PortFix distanceMoved = new();
		
        public bool GetBool(string portName, ActionNodeMethodParameters methodParams)
        {
            var hasMoved = false;
            var worldStateRo = methodParams.worldStateRo;
            var unitCombatDBRo = worldStateRo.GetUnitCombatDBRo();
            
            var entityhandle = GetPortEntityHandle("playerUnitHandle", methodParams);
            // The distance is computed before the entity check, but it is only used when the
            // entity exists in the unit combat database.
            var moveDistance = (methodParams.casterPositionPrevious - methodParams.casterPositionNew).GetMagnitude();
            
            // A handle that is not in the unit combat database always yields false, whatever the
            // positions and ability flags are.
            if (unitCombatDBRo.GetHasEntity(entityhandle))
            {
                // Any one condition is enough. A MovesToTarget ability counts as a move even when
                // the two positions are equal. Null ability data counts as false.
                if (moveDistance != 0 ||
                            (methodParams.abilityData?.MovesToTarget ?? false) ||
                            (methodParams.triggeredByAbilityData?.MovesToTarget ?? false))
                {
                    hasMoved = true;
                }
            }

            return hasMoved;
        }

        /// <summary>
        /// The Fix output returns the raw positional distance only for the distanceMoved port and
        /// only for a unit in the unit combat database. It ignores the MovesToTarget flags, so it
        /// can return zero while the boolean output is true.
        /// </summary>
        public Fix GetFix(string portName, ActionNodeMethodParameters methodParams)
        {
            var distanceMoved = Fix.Zero;
            var worldStateRo = methodParams.worldStateRo;
            var unitCombatDBRo = worldStateRo.GetUnitCombatDBRo();
            
            var entityhandle = GetPortEntityHandle("playerUnitHandle", methodParams);


            if (unitCombatDBRo.GetHasEntity(entityhandle) && portName == "distanceMoved")
            {
                var moveDistanceUnscaled = (methodParams.casterPositionPrevious - methodParams.casterPositionNew).GetMagnitude();
                
                distanceMoved = moveDistanceUnscaled;                
            }

            return distanceMoved;
        }
    }
}
