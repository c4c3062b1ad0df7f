/*
 * Clamps a fixed-point input between min and max, each read from its own single-connection input
 * port, and returns the result on the output port. Asking for any other port returns the default
 * Fix.
 */
using FixedPointy;
using LansaLix.SharedDataLoader.UnityEngine;
using LansaLix.SharedDataLoader.XNode;

namespace LansaLix.Ares.SharedSOs.MathNodes {
	public sealed class FixClampNode : ActionNodeBase, IActionNodeFix {
		[SerializeField]
		[Node.Input(connectionType = Node.ConnectionType.Override)]
		private PortFix input = new();

		[SerializeField]
		[Node.Input(connectionType = Node.ConnectionType.Override)]
		private PortFix min = new();

		[SerializeField]
		[Node.Input(connectionType = Node.ConnectionType.Override)]
		private PortFix max = new();

		[SerializeField]
		[Node.Output(connectionType = Node.ConnectionType.Multiple)]
		private PortFix output = new();

		public override string GetDescription() => "Returns FixMath.Clamp(input, min, max)";

		/// <summary>
		/// All three inputs are read again on each call, with nothing cached in this node. With min
		/// 0, max 10 and input 12, the result is 10.
		/// </summary>
		public Fix GetFix(string portName, ActionNodeMethodParameters methodParams) => 
			portName == "output" ? 
				FixMath.Clamp(
					GetPortFix("input", methodParams), 
					GetPortFix("min", methodParams), 
					GetPortFix("max", methodParams)
				) : default;
	}
}
