/*
 * Clamps an integer input into the range given by the min and max integer inputs, using
 * System.Math.Clamp, and returns it on the output port. Other port names return 0.
 */
using LansaLix.SharedDataLoader.UnityEngine;
using LansaLix.SharedDataLoader.XNode;
using System;

namespace LansaLix.Ares.SharedSOs.MathNodes {
	public sealed class IntClampNode : ActionNodeBase, IActionNodeInteger {
		[SerializeField]
		[Node.Input(connectionType = Node.ConnectionType.Override)]
		private PortInteger input = new();

		[SerializeField]
		[Node.Input(connectionType = Node.ConnectionType.Override)]
		private PortInteger min = new();

		[SerializeField]
		[Node.Input(connectionType = Node.ConnectionType.Override)]
		private PortInteger max = new();

		[SerializeField]
		[Node.Output(connectionType = Node.ConnectionType.Multiple)]
		private PortInteger output = new();

		public override string GetDescription() => "Returns Math.Clamp(input, min, max)";

		/// <summary>
		/// Math.Clamp throws ArgumentException when min is greater than max, so min must be wired
		/// no larger than max. Input 12 with min 0 and max 10 returns 10.
		/// </summary>
		public int GetInteger(string portName, ActionNodeMethodParameters methodParams) =>
			portName == "output" ?
				Math.Clamp(
					GetPortInteger("input", methodParams),
					GetPortInteger("min", methodParams),
					GetPortInteger("max", methodParams)
				) : default ;
	}
}
