/*
 * Integer graph node whose output port divides in1 by in2. The division is done in the Fix
 * fixed-point type and cast back to int. A zero denominator is caught before any Fix arithmetic
 * and returns the sentinel -1.
 */
using FixedPointy;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.SharedSOs.MathNodes
{
    [Node.CreateNodeMenu("MathNodes", "Division Node", tint = NodeMenuColors.Math, about = "Divides the numerator (input 1) by the denominator (input 2) then floors the result.")]
    public sealed class DivisionNode : ActionNodeBase, IActionNodeInteger
    {
        public override string GetDescription() {return "Divides the numerator (in1) by the denominator (in2). Floors the value."; }
        
        [SerializeField, Node.Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Multiple, Node.TypeConstraint.Strict, connectionType = Node.ConnectionType.Override)] private PortInteger in1 = new();
		
        [SerializeField, Node.Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Multiple, Node.TypeConstraint.Strict, connectionType = Node.ConnectionType.Override)] private PortInteger in2 = new();
		
        [SerializeField, Node.Output(Node.ShowBackingValue.Never, Node.ConnectionType.Multiple, Node.TypeConstraint.Strict, connectionType = Node.ConnectionType.Multiple)] private PortInteger output = new();

        public int GetInteger(string portName, ActionNodeMethodParameters methodParams)
        {
            // Requests for any port other than output return 0, and neither input is read.
            if (portName != "output") { return 0; }
        
            var denValue = GetPortInteger("in2", methodParams);
            // The denominator is read and tested before the numerator, so in1 is never evaluated
            // when in2 is 0. A warning is logged in the gameplay group.
            if (denValue == 0)
            {
                Log.Warning(LogGroups.Gameplay, "Cannot Divide by 0. Returned -1.");
                return -1;
            }
            
            // With in1 = 7 and in2 = 2, the Fix quotient is 3.5, and the int cast yields 3.
            var num = new Fix(GetPortInteger("in1", methodParams));
            var den = new Fix(denValue);

            return (int)(num/den);
        }
    }
}
