/*
 * Returns a random integer from the range set by in1 and in2 on the "output" port. The two inputs
 * are first put in order, and the world state's RNG then picks the value. Without a world state it
 * returns the lower bound.
 */
using System;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.MathNodes
{
    public sealed class RandomizationNode : ActionNodeBase, IActionNodeInteger
    {
        [SerializeField, Input( ShowBackingValue.Unconnected, connectionType = ConnectionType.Override )]
        private PortInteger in1 = new PortInteger();

        [SerializeField, Input( ShowBackingValue.Unconnected, connectionType = ConnectionType.Override )]
        private PortInteger in2 = new PortInteger();

        [SerializeField, Output( ShowBackingValue.Never )]
        private PortInteger output = new PortInteger();

        public override String GetDescription()
        {
            return "Randomly returns an integer between the min and max provided.";
        }

        public int GetInteger( string portName, ActionNodeMethodParameters methodParams )
        {
            if( portName != "output" )
                return 0;

            // Inputs may come in either order: in1 = 8 and in2 = 3 give min 3 and max 8.
            int input1 = GetPortInteger( "in1", methodParams );
            int input2 = GetPortInteger( "in2", methodParams );
            int min = Math.Min( input1, input2 );
            int max = Math.Max( input1, input2 );

            // With no world state, for example in editor previews, the result is the lower bound
            // rather than a random value.
            if( methodParams.worldState == null )
            {
                return min;
            }

            IRandomNumberGenerator rng = methodParams.worldState.GetRNG();
            // The upper argument is max + 1, so 3 and 8 call Range(3, 9). When both inputs are
            // equal, say 5, it calls Range(5, 6).
            return rng.Range( min, max + 1 );
        }
    }
}
