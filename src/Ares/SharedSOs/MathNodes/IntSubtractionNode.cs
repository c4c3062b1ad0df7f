/*
 * Subtracts in2 from in1 and returns the integer difference on the output port. Other port names
 * return 0.
 */
using LansaLix.SharedDataLoader.UnityEngine;
using LansaLix.SharedDataLoader.XNode;

namespace LansaLix.Ares.SharedSOs.MathNodes {
	public sealed class IntSubtractionNode : ActionNodeBase, IActionNodeInteger {
		[SerializeField]
		[Node.Input(connectionType = Node.ConnectionType.Override)]
		private PortInteger in1 = new();

		[SerializeField]
		[Node.Input(connectionType = Node.ConnectionType.Override)]
		private PortInteger in2 = new();

		[SerializeField]
		[Node.Output(connectionType = Node.ConnectionType.Multiple)]
		private PortInteger output = new();

		public override string GetDescription() => "returns in1 - in2";

		/// <summary>
		/// Order matters: 7 and 10 give -3. Plain int subtraction can overflow, for example
		/// int.MinValue minus 1.
		/// </summary>
		public int GetInteger(string portName, ActionNodeMethodParameters methodParams) =>
			portName == "output" ? GetPortInteger("in1", methodParams) - GetPortInteger("in2", methodParams) : default;
	}
}
