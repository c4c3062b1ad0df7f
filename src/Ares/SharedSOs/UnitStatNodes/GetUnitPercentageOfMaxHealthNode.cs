using System;
using FixedPointy;
using LansaLix.SharedDataLoader.UnityEngine;
using LansaLix.SharedDataLoader.XNode;

namespace LansaLix.Ares.SharedSOs.UnitStatNodes
{
	/// <summary>
	///  Gets the unit's current max health and then multiplies the percentage by it. The % (fix) will be ran through a math floor to ensure we're giving an integer result.
	/// </summary>
	[Node.NodeTint("#A000A0")]
	public sealed class GetUnitPercentageOfMaxHealthNode : ActionNodeBase, IActionNodeInteger
	{
		/// <summary>
		/// The percentage is clamped to 0..100 before it is used.
		/// </summary>
		[SerializeField, Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Override)]
		PortEntityHandle unitEntityHandle = new PortEntityHandle();
		[SerializeField, Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Override)]
		PortInteger percentage = new PortInteger();
		
		[SerializeField, Output(Node.ShowBackingValue.Never, Node.ConnectionType.Multiple)]
		PortInteger value = new PortInteger();

		public override string GetDescription()
		{
			return "Takes a percentage (Integer between 0-100) and returns that percentage of the entity Max Health. The result is floored. For example, if percentage is 20 and Max Health is 200, value will be 40.";
		}

		public int GetInteger(string portName, ActionNodeMethodParameters methodParams)
		{
			if (portName != nameof(value))
			{
				return -1;
			}

			EntityHandle unitEntityHandle = GetPortEntityHandle(nameof(unitEntityHandle), methodParams);
			int percentage = GetPortInteger(nameof(percentage), methodParams);
			int maxHealth = UnitCombatDBHelper.GetUnitMaxHealth(unitEntityHandle, methodParams.worldStateRo.GetUnitCombatDBRo());

			percentage = Math.Clamp(percentage, 0, 100);
			// At 100 the max health is returned directly, without going through the
			// product.
			if (percentage >= 100)
			{
				return maxHealth;
			}
			
			// Floored: 33 percent of 50 is 16.5, which gives 16.
			return (int)((long)percentage * maxHealth / 100);
		}
	}
}
