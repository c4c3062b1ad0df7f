/*
 * Returns the larger of the two integer inputs on the output port, using System.Math.Max. Other
 * port names return 0. Each input takes one connection, while the output can feed many nodes.
 */
using LansaLix.SharedDataLoader.UnityEngine;
using LansaLix.SharedDataLoader.XNode;
using System;

namespace LansaLix.Ares.SharedSOs.MathNodes {
	public sealed class IntMaxNode : ActionNodeBase, IActionNodeInteger {
		[SerializeField]
		[Node.Input(connectionType = Node.ConnectionType.Override)]
		private PortInteger in1 = new();

		[SerializeField]
		[Node.Input(connectionType = Node.ConnectionType.Override)]
		private PortInteger in2 = new();

		[SerializeField]
		[Node.Output(connectionType = Node.ConnectionType.Multiple)]
		private PortInteger output = new();

		public override string GetDescription() => "Returns Math.Max(in1, in2)";

		/// <summary>
		/// With in1 -4 and in2 -9, the result is -4.
		/// </summary>
		public int GetInteger(string portName, ActionNodeMethodParameters methodParams) =>
			portName == "output" ? 
				Math.Max(
					GetPortInteger("in1", methodParams), 
					GetPortInteger("in2", methodParams)
				) : default ;
	}
}
