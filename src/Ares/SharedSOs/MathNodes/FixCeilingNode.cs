/*
 * Reads one fixed-point value from the input port and returns its ceiling, as an int, on the
 * output port. Any other port name returns 0.
 */
using FixedPointy;
using LansaLix.SharedDataLoader.UnityEngine;
using LansaLix.SharedDataLoader.XNode;

namespace LansaLix.Ares.SharedSOs.MathNodes {
	public sealed class FixCeilingNode : ActionNodeBase, IActionNodeInteger {
		[SerializeField]
		[Node.Input(connectionType = Node.ConnectionType.Override)]
		private PortFix input = new();

		[SerializeField]
		[Node.Output(connectionType = Node.ConnectionType.Multiple)]
		private PortInteger output = new();

		public override string GetDescription() => "Gets the next highest integer from a fixed point number.";

		public int GetInteger(string portName, ActionNodeMethodParameters methodParams) {
			if (portName != "output") return default;
			// The "input" string must match the input field's name, since xNode names ports after
			// their fields. For example, 2.25 gives 3 and -2.25 gives -2.
			return (int)FixMath.Ceiling(GetPortFix("input", methodParams));
		}
	}
}
