/*
 * Reads a fixed-point value from the input port and returns its floor, as an int, on the output
 * port. Other port names return 0.
 */
using FixedPointy;
using LansaLix.SharedDataLoader.UnityEngine;
using LansaLix.SharedDataLoader.XNode;

namespace LansaLix.Ares.SharedSOs.MathNodes {
	public sealed class FixFloorNode : ActionNodeBase, IActionNodeInteger {
		[SerializeField]
		[Node.Input(connectionType = Node.ConnectionType.Override)]
		private PortFix input = new();

		[SerializeField]
		[Node.Output(connectionType = Node.ConnectionType.Multiple)]
		private PortInteger output = new();

		public override string GetDescription() => "Gets the next lowest number from a fixed point number.";

		public int GetInteger(string portName, ActionNodeMethodParameters methodParams) {
			if (portName != "output") return default;
			// Floor rounds toward negative infinity, so 2.75 gives 2 and -2.25 gives -3. This
			// differs from truncation for negative values.
			return (int)FixMath.Floor(GetPortFix("input", methodParams));
		}
	}
}
