/*
 * Moves a position along a direction by a given distance, exposing the result on the "output"
 * port. The direction is normalized first, so only its heading matters, not its length.
 */
using System;
using FixedPointy;
using LansaLix.Ares;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.MathNodes
{
    public sealed class TranslateVectorNode : ActionNodeBase, IActionNodeFixVec2
    {
        [SerializeField, Input( ShowBackingValue.Unconnected, connectionType = ConnectionType.Override )]
        private PortFixVec2 vector = new PortFixVec2();

        [SerializeField, Input( ShowBackingValue.Unconnected, connectionType = ConnectionType.Override )]
        private PortFixVec2 direction = new PortFixVec2();

        [SerializeField, Input( ShowBackingValue.Unconnected, connectionType = ConnectionType.Override )]
        private PortFix distance = new PortFix();

        [SerializeField, Output( ShowBackingValue.Never )]
        private PortFixVec2 output = new PortFixVec2();

        public override String GetDescription()
        {
            return "returns a vector translated along direction by distance";
        }

        public FixVec2 GetFixVec2( string portName, ActionNodeMethodParameters methodParams )
        {
            if( portName != "output" )
                return FixVec2.Zero;
            
            // The inputs are read only after the port-name check, so other port names cost no
            // upstream evaluation.
            FixVec2 vector = GetPortFixVec2( "vector", methodParams );
            FixVec2 direction = GetPortFixVec2( "direction", methodParams );
            Fix distance = GetPortFix( "distance", methodParams );

            // For example, direction (3, 4) normalizes to (0.6, 0.8), so a distance of 10 moves
            // exactly 10 units.
            direction = direction.Normalize();                       //arbitrary directions can have magnitude > 1. less we define strict bounds for the direction vector, we just normalize it
            if( direction == FixVec2.Zero || distance == Fix.Zero )  //just return the vector if the direction has no magnitude or the distance was 0;
                return vector;
            // Continuing the example, vector (1, 1) becomes (1, 1) + (6, 8) = (7, 9). A negative
            // distance moves the other way.
            return vector + (direction * distance);
        }
    }
}
