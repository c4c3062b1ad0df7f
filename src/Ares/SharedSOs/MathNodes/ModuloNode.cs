/*
 * Divides in1 by in2 and returns two results: the remainder on output and the integer quotient on
 * dividedBy. Both ports share the same two inputs.
 */
using LansaLix.SharedDataLoader.UnityEngine;
using LansaLix.SharedDataLoader.XNode;

namespace LansaLix.Ares.SharedSOs.MathNodes {
	public sealed class ModuloNode : ActionNodeBase, IActionNodeInteger {
		[SerializeField]
		[Node.Input(connectionType = Node.ConnectionType.Override)]
		private PortInteger in1 = new();

		[SerializeField]
		[Node.Input(connectionType = Node.ConnectionType.Override)]
		private PortInteger in2 = new();

		[SerializeField]
		[Node.Output(connectionType = Node.ConnectionType.Multiple)]
		private PortInteger output = new();

		[SerializeField]
		[Node.Output(connectionType = Node.ConnectionType.Multiple)]
		private PortInteger dividedBy = new();

		public override string GetDescription() => "returns in1 % in2";

		public int GetInteger(string portName, ActionNodeMethodParameters methodParams) {
			// Both inputs are read before the port name is checked, so the upstream nodes are
			// queried even when an unknown port is asked for.
			int in1 = GetPortInteger("in1", methodParams);
			int in2 = GetPortInteger("in2", methodParams);
			// A zero in2 throws DivideByZeroException on either port. The remainder takes the sign
			// of in1, so -7 and 3 give -1 on output and -2 on dividedBy.
			if (portName == "output") return in1 % in2;
			if (portName == "dividedBy") return in1 / in2;

			return default;
		}
	}
}
