/*
 * Produces a random point related to two positions, each with its own min/max range, on the
 * "randomPoint" port. The inputs are gathered, and each pair of range floats is packed into one
 * FixVec2. Everything goes to CombatEngineHelper.GetRandomPointBetweenTwoPositions along with the
 * world state and asset library. In preview mode, with a null world state or for any other port
 * name, it returns the zero vector instead.
 */
using System;
using FixedPointy;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.MathNodes
{
    [NodeWidth( 300 )]
    public sealed class RandomPointBetweenTwoPositionsNode : ActionNodeBase, IActionNodeFixVec2
    {
        /// <summary>
        /// These inputs have no ShowBackingValue setting, unlike the arithmetic nodes, so they use
        /// the attribute's default display.
        /// </summary>
        [SerializeField, Input( connectionType = ConnectionType.Override )]
        private PortFixVec2 positionA = new PortFixVec2();

        [SerializeField, Input( connectionType = ConnectionType.Override )]
        private PortFloat minRangeA = new PortFloat();

        [SerializeField, Input( connectionType = ConnectionType.Override )]
        private PortFloat maxRangeA = new PortFloat();

        [SerializeField, Input( connectionType = ConnectionType.Override )]
        private PortFixVec2 positionB = new PortFixVec2();

        [SerializeField, Input( connectionType = ConnectionType.Override )]
        private PortFloat minRangeB = new PortFloat();

        [SerializeField, Input( connectionType = ConnectionType.Override )]
        private PortFloat maxRangeB = new PortFloat();

        [SerializeField, Output]
        private PortFixVec2 randomPoint = new PortFixVec2();

        public override String GetDescription()
        {
            return "Returns random point within two overlapping radii";
        }

        public FixVec2 GetFixVec2( string portName, ActionNodeMethodParameters methodParams )
        {
            // Previews return zero before any port is read or the helper is called.
            if( methodParams.isPreview )
            {
                return FixVec2.Zero;
            }

            // This check runs before the port-name check, so a null world state logs a warning
            // even when another port name was asked for.
            if( methodParams.worldState == null )
            {
                Log.Warning(
                    LogGroups.ActionStack,
                    "Resolve called with a null world state, in non-preview mode" );
                return FixVec2.Zero;
            }

            if( portName != "randomPoint" )
                return FixVec2.Zero;

            var posA = GetPortFixVec2( "positionA", methodParams );
            // RangeA is not a position: its x holds minRangeA and its y holds maxRangeA. RangeB
            // below is packed the same way.
            var rangeA = new FixVec2( GetPortFloat( "minRangeA", methodParams ), GetPortFloat( "maxRangeA", methodParams ) );

            var posB = GetPortFixVec2( "positionB", methodParams );
            var rangeB = new FixVec2( GetPortFloat( "minRangeB", methodParams ), GetPortFloat( "maxRangeB", methodParams ) );

            // The helper gets the live world state and asset library, and its result is returned
            // unchanged.
            FixVec2 randomPoint = CombatEngineHelper.GetRandomPointBetweenTwoPositions(
                posA,
                rangeA,
                posB,
                rangeB,
                methodParams.worldState,
                methodParams.assetLibrary );
            return randomPoint;
        }
    }
}
