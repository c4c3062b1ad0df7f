/*
 * Turns the integer on the input port into a fixed-point value on the output port, so integer
 * results can feed Fix-typed nodes.
 */
using FixedPointy;
using LansaLix.SharedDataLoader.UnityEngine;
using LansaLix.SharedDataLoader.XNode;

namespace LansaLix.Ares.SharedSOs.MathNodes {
	public sealed class FixFromIntegerNode : ActionNodeBase, IActionNodeFix {
		[SerializeField]
		[Node.Input(connectionType = Node.ConnectionType.Override)]
		private PortInteger input = new();

		[SerializeField]
		[Node.Output(connectionType = Node.ConnectionType.Multiple)]
		private PortFix output = new();

		public override string GetDescription() => "Converts an integer into a fixed point value.";

		public Fix GetFix(string portName, ActionNodeMethodParameters methodParams) {
			// Unknown port names return Fix.Zero.
			if(portName != "output") return Fix.Zero;
			// The int is converted to Fix implicitly on return, so 5 becomes 5.0.
			return GetPortInteger("input", methodParams);
		}
	}
}
