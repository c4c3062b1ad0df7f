/*
 * Subtracts the second fixed-point input from the first and returns the difference on the output
 * port. Order matters: in1 3.5 and in2 1.25 give 2.25, and swapping the wires gives -2.25.
 */
using FixedPointy;
using LansaLix.SharedDataLoader.UnityEngine;
using LansaLix.SharedDataLoader.XNode;

namespace LansaLix.Ares.SharedSOs.MathNodes {
	public sealed class FixSubtractionNode : ActionNodeBase, IActionNodeFix {
		[SerializeField]
		[Node.Input(connectionType = Node.ConnectionType.Override)]
		private PortFix in1 = new();

		[SerializeField]
		[Node.Input(connectionType = Node.ConnectionType.Override)]
		private PortFix in2 = new();

		[SerializeField]
		[Node.Output(connectionType = Node.ConnectionType.Multiple)]
		private PortFix output = new();

		public override string GetDescription() => "returns in1 - in2";

		/// <summary>
		/// Other port names return the default Fix.
		/// </summary>
		public Fix GetFix(string portName, ActionNodeMethodParameters methodParams) => 
			portName == "output" ? 
				GetPortFix("in1", methodParams) - 
				GetPortFix("in2", methodParams) : 
				default;
	}
}
