/*
 * Rounds the fixed-point input to a whole number and returns it as an int on the output port.
 * Other port names return 0.
 */
using FixedPointy;
using LansaLix.SharedDataLoader.UnityEngine;
using LansaLix.SharedDataLoader.XNode;

namespace LansaLix.Ares.SharedSOs.MathNodes {
	public sealed class FixRoundNode : ActionNodeBase, IActionNodeInteger {
		[SerializeField]
		[Node.Input(connectionType = Node.ConnectionType.Override)]
		private PortFix input = new();

		[SerializeField]
		[Node.Output(connectionType = Node.ConnectionType.Multiple)]
		private PortInteger output = new();
		

		public override string GetDescription() => "Rounds a fixed point number.";

		public int GetInteger(string portName, ActionNodeMethodParameters methodParams) {
			if (portName != "output") return default;
			// Rounding is done on the Fix value first, and only the rounded value is cast to int.
			return (int)FixMath.Round(GetPortFix("input", methodParams), false);
		}
	}	
}
