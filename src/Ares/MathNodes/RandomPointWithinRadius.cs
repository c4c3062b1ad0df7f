/*
 * Picks a random point whose distance from targetPosition lies between minRadius and maxRadius,
 * exposing it on the "randomPoint" port. After preview, world-state and port checks, it validates
 * the radii. It then asks WorldEngineHelper.TryToFindAUnitSpawnPosition for a position, passing a
 * lambda that makes candidate points from the world state's RNG, along with the combat zone handle
 * and navigation data. If the helper reports failure, a warning is logged and the zero vector is
 * returned.
 */
using System;
using FixedPointy;
using LansaLix.Ares.Navigation;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.MathNodes
{
    [NodeWidth( 280 )]
    public sealed class RandomPointWithinRadius : ActionNodeBase, IActionNodeFixVec2
    {
        [SerializeField, Input( connectionType = ConnectionType.Override )]
        private PortFixVec2 targetPosition = new PortFixVec2();

        [SerializeField, Input( connectionType = ConnectionType.Override )]
        private PortFloat minRadius = new PortFloat();

        [SerializeField, Input( connectionType = ConnectionType.Override )]
        private PortFloat maxRadius = new PortFloat();

        /// <summary>
        /// This handle goes straight to the spawn-position helper along with the navigation data.
        /// </summary>
        [SerializeField, Input( connectionType = ConnectionType.Override )]
        private PortEntityHandle combatZoneHandle = new PortEntityHandle();

        [SerializeField, Output]
        private PortFixVec2 randomPoint = new PortFixVec2();

        public override String GetDescription()
        {
            return "Get a random point minRadius and maxRadius away from targetPositon.  If combatZoneHandle is specified, the point won't be outside the combat zone.";
        }

        public FixVec2 GetFixVec2( string portName, ActionNodeMethodParameters methodParams )
        {
            // Previews return zero before any port or the RNG is touched.
            if( methodParams.isPreview )
            {
                return FixVec2.Zero;
            }

            // A null world state would break the RNG calls in the lambda, so it returns zero with
            // a warning.
            if( methodParams.worldState == null )
            {
                Log.Warning(
                    LogGroups.ActionStack,
                    "Resolve called with a null world state, in non-preview mode" );
                return FixVec2.Zero;
            }

            if( portName != "randomPoint" )
                return FixVec2.Zero;

            
            FixVec2 targetPosition = GetPortFixVec2( "targetPosition", methodParams );
            Fix minRadius = GetPortFloat( "minRadius", methodParams );
            Fix maxRadius = GetPortFloat( "maxRadius", methodParams );
            EntityHandle combatZoneEntityHandle = GetPortEntityHandle( "combatZoneHandle", methodParams );

            // Navigation data comes from worldEngine, while the RNG comes from worldState and
            // read-only state from worldStateRo.
            WorldStateNavigation.IReadonly navigationRo = methodParams.worldEngine.GetNavigationRo();

            // Radii must be non-negative with max at least min. For example, min 2 and max 5
            // passes, min 5 and max 2 logs an error and returns zero. Min equal to max is allowed
            // and fixes the distance.
            if( maxRadius < minRadius || minRadius < Fix.Zero || maxRadius < Fix.Zero )
            {
                Log.Error(LogGroups.Gameplay,
                    $"Invalid range defined in action {methodParams.actionData.DebugName}, minRadius {minRadius}, maxRadius {maxRadius}");
                return FixVec2.Zero;
            }

            // The helper calls the lambda for candidates. The lambda ignores tryIndex, so every
            // call draws fresh random values.
            if( !WorldEngineHelper.TryToFindAUnitSpawnPosition(
                    out FixVec2 randomPoint,
                    Fix.Zero,
                    combatZoneEntityHandle,
                    10,
                    navigationRo,
                    methodParams.worldStateRo,
                    methodParams.assetLibrary,
                    tryIndex =>
                    {
                        // Each candidate takes two draws from the shared world RNG, one here and
                        // one for the length, so every retry advances the sequence.
                        FixVec2 randomPointNormal = methodParams.worldState.GetRNG().NextFixVec2();

                        //Get a random length that's between minRadius and maxRadius
                        Fix randomPointLength =
                            minRadius + methodParams.worldState.GetRNG().NextFix() * (maxRadius - minRadius);

                        return targetPosition + randomPointNormal * randomPointLength;
                    } ) )
            {
                // On failure, whatever the helper wrote to the out value is replaced by zero.
                randomPoint = FixVec2.Zero;
                Log.Warning(
                    LogGroups.Gameplay,
                    $"Failed to find a valid random point within radius. {methodParams.actionData.DebugName}, targetPosition {targetPosition}, minRadius {minRadius}, maxRadius {maxRadius}" );
            }

            return randomPoint;
        }
    }
}
