/*
 * Multiplies the two integer inputs and returns the product on the output port. Other port names
 * return 0.
 */
using LansaLix.SharedDataLoader.UnityEngine;
using LansaLix.SharedDataLoader.XNode;

namespace LansaLix.Ares.SharedSOs.MathNodes {
	public sealed class MultiplicationNode : ActionNodeBase, IActionNodeInteger {
		[SerializeField]
		[Node.Input(connectionType = Node.ConnectionType.Override)]
		private PortInteger in1 = new();

		[SerializeField]
		[Node.Input(connectionType = Node.ConnectionType.Override)]
		private PortInteger in2 = new();

		[SerializeField] 
		[Node.Output(connectionType = Node.ConnectionType.Multiple)] 
		private PortInteger output = new();

		public override string GetDescription() => "Multiplies two values.";

		public int GetInteger(string portName, ActionNodeMethodParameters methodParams) {
			if (portName != "output") return default;
			// This is plain int arithmetic, so large factors such as 50000 times 50000 go beyond
			// int's range and cannot give the true product.
			return GetPortInteger("in1", methodParams) * GetPortInteger("in2", methodParams);
		}
	}
}
