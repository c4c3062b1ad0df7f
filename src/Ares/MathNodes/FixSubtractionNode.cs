/*
 * A fixed-point subtraction node whose "output" port yields in1 minus in2. Both operands are read
 * through GetPortFix, so each is either a linked upstream value or the backing value shown when
 * unconnected.
 */
using System;
using FixedPointy;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.MathNodes
{
    public sealed class FixSubtractionNode : ActionNodeBase, IActionNodeFix
    {
        [SerializeField, Input( ShowBackingValue.Unconnected, connectionType = ConnectionType.Override )]
        private PortFix in1 = new PortFix();

        [SerializeField, Input( ShowBackingValue.Unconnected, connectionType = ConnectionType.Override )]
        private PortFix in2 = new PortFix();

        [SerializeField, Output( ShowBackingValue.Never )]
        private PortFix output = new PortFix();

        public override String GetDescription()
        {
            return "returns in1 - in2";
        }

        /// <summary>
        /// Only the "output" port computes a value. For example, in1 = 5 and in2 = 7 give -2, and
        /// the result is -2 even if the order looks swapped in the graph. Any other port name
        /// returns zero without reading the inputs.
        /// </summary>
        public Fix GetFix( string portName, ActionNodeMethodParameters methodParams )
        {
            if( portName == "output" )
            {
                Fix f1 = GetPortFix( "in1", methodParams );
                Fix f2 = GetPortFix( "in2", methodParams );
                return f1 - f2;
            }
            return (Fix)0;
        }
    }
}
