/*
 * Returns the larger of two fixed-point inputs, in1 and in2, on the output port. Each input takes
 * one connection, while the output can feed many nodes.
 */
using FixedPointy;
using LansaLix.SharedDataLoader.UnityEngine;
using LansaLix.SharedDataLoader.XNode;

namespace LansaLix.Ares.SharedSOs.MathNodes {
	public sealed class FixMaxNode : ActionNodeBase, IActionNodeFix {
		[SerializeField]
		[Node.Input(connectionType = Node.ConnectionType.Override)]
		private PortFix in1 = new();

		[SerializeField]
		[Node.Input(connectionType = Node.ConnectionType.Override)]
		private PortFix in2 = new();

		[SerializeField]
		[Node.Output(connectionType = Node.ConnectionType.Multiple)]
		private PortFix output = new();

		public override string GetDescription() => "Returns FixMath.Max(in1, in2)";

		/// <summary>
		/// Any other port name returns default. With in1 1.5 and in2 -3, the result is 1.5.
		/// </summary>
		public Fix GetFix(string portName, ActionNodeMethodParameters methodParams) => 
			portName == "output" ? 
				FixMath.Max(
					GetPortFix("in1", methodParams), 
					GetPortFix("in2", methodParams)
				) : default;
	}
}
