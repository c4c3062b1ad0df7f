/*
 * Integer multiplication node whose "output" port yields in1 times in2. Both operands are read
 * through GetPortInteger only when that port is requested.
 */
using System;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.MathNodes
{
    public sealed class MultiplicationNode : ActionNodeBase, IActionNodeInteger
    {
        [SerializeField, Input( ShowBackingValue.Unconnected, connectionType = ConnectionType.Override )]
        private PortInteger in1 = new PortInteger();
        [SerializeField, Input( ShowBackingValue.Unconnected, connectionType = ConnectionType.Override )]
        private PortInteger in2 = new PortInteger();
        
        [SerializeField, Output( ShowBackingValue.Never )]
        private PortInteger output = new PortInteger();

        public override String GetDescription()
        {
            return "Multiplies two values.";
        }

        /// <summary>
        /// A guard returns 0 early for any other port name. For example, in1 = 6 and in2 = -7 give
        /// -42, and a zero on either side gives 0.
        /// </summary>
        public int GetInteger( string portName, ActionNodeMethodParameters methodParams )
        {
            if( portName != "output" )
                return 0;
            
            int i1 = GetPortInteger( "in1", methodParams );
            int i2 = GetPortInteger( "in2", methodParams );
            return i1 * i2;
        }
    }
}
