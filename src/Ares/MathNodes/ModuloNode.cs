/*
 * Integer division node with two outputs from the same operand pair. The "output" port gives the
 * remainder in1 % in2 and the "dividedBy" port gives the truncated quotient in1 / in2. Both inputs
 * are read before the port name is checked.
 */
using System;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.MathNodes
{
    public sealed class ModuloNode : ActionNodeBase, IActionNodeInteger
    {
        [SerializeField, Input( ShowBackingValue.Unconnected, connectionType = ConnectionType.Override )]
        private PortInteger in1 = new PortInteger();
        
        [SerializeField, Input( ShowBackingValue.Unconnected, connectionType = ConnectionType.Override )]
        private PortInteger in2 = new PortInteger();
        
        [SerializeField, Output( ShowBackingValue.Never )]
        PortInteger output = new PortInteger();
        
        [SerializeField, Output( ShowBackingValue.Never )]
        PortInteger dividedBy = new PortInteger();

        public override String GetDescription()
        {
            return "returns in1 % in2";
        }

        /// <summary>
        /// The inputs are read up front for every call, including calls for unknown port names that
        /// then return 0.
        /// </summary>
        public int GetInteger( string portName, ActionNodeMethodParameters methodParams )
        {
            int i1 = GetPortInteger( "in1", methodParams );
            int i2 = GetPortInteger( "in2", methodParams );
            if( portName == "output" )
            {
                // The C# remainder takes the sign of the dividend, so -7 % 3 is -1. In2 = 0 throws
                // DivideByZeroException.
                return i1 % i2;
            }
      
            if( portName == "dividedBy" )
            {
                // Integer division truncates toward zero, so -7 / 3 is -2, and quotient times in2
                // plus remainder gives back in1. In2 = 0 throws here as well.
                return i1 / i2;
            }
            return 0;
        }
    }
}
