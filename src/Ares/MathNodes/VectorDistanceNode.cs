/*
 * Returns the straight-line distance between two positions on the "distance" port. It subtracts
 * start from end and takes the magnitude of the difference.
 */
using System;
using FixedPointy;
using LansaLix.Ares;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.MathNodes
{
    public sealed class VectorDistanceNode : ActionNodeBase, IActionNodeFix
    {
        [SerializeField, Input( ShowBackingValue.Unconnected, connectionType = ConnectionType.Override )]
        private PortFixVec2 startPosition = new PortFixVec2();

        [SerializeField, Input( ShowBackingValue.Unconnected, connectionType = ConnectionType.Override )]
        private PortFixVec2 endPosition = new PortFixVec2();
        
        [SerializeField, Output( ShowBackingValue.Never )]
        private PortFix distance = new PortFix();

        public override String GetDescription()
        {
            return "Get the distance between two positions.";
        }

        /// <summary>
        /// Any other port name returns zero before either position is read.
        /// </summary>
        public Fix GetFix( string portName, ActionNodeMethodParameters methodParams )
        {
            if( portName != "distance" )
            {
                return Fix.Zero;
            }

            FixVec2 start = GetPortFixVec2( "startPosition", methodParams );
            FixVec2 until = GetPortFixVec2( "endPosition", methodParams );
            // For example, start (1, 2) and end (4, 6) give a difference of (3, 4) with magnitude
            // 5. Swapping the two inputs gives the same distance.
            FixVec2 direction = until - start;
            return direction.GetMagnitude();
        }
    }
}
