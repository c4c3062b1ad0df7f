/*
 * Returns a unit's current health as an integer percentage of its max health, and 0 when max
 * health is 0.
 */
using FixedPointy;
using LansaLix.SharedDataLoader.UnityEngine;
using LansaLix.SharedDataLoader.XNode;

namespace LansaLix.Ares.SharedSOs.UnitStatNodes
{
	/// <summary>
	///  Gets the unit's current health and max health, then calculates the percentage of their current health.
	/// </summary>
	[Node.NodeTint("#A000A0")]
	public sealed class GetUnitHealthPercentageNode : ActionNodeBase, IActionNodeInteger
	{
		[SerializeField, Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Override)]
		PortEntityHandle unitEntityHandle = new PortEntityHandle();
		
		[SerializeField, Output(Node.ShowBackingValue.Never, Node.ConnectionType.Multiple)]
		PortInteger value = new PortInteger();

		public override string GetDescription()
		{
			return "Returns a percentage (Integer between 0-100) of the entity Current Health / Max Health. If Max Health is 0, value will be 0.";
		}

		public int GetInteger(string portName, ActionNodeMethodParameters methodParams)
		{
			if (portName != nameof(value))
			{
				// Ports other than value return -1.
				return -1;
			}

			EntityHandle unitEntityHandle = GetPortEntityHandle(nameof(unitEntityHandle), methodParams);
			UnitCombatDB.IReadonly unitCombatDBRo = methodParams.worldStateRo.GetUnitCombatDBRo();
			// The current value is a functional stat read under a fixed id, while the max comes
			// from UnitCombatDBHelper.
			int currentHealth = unitCombatDBRo.GetFunctionalStat(unitEntityHandle, "nJj1wHLS");
			int maxHealth = UnitCombatDBHelper.GetUnitMaxHealth(unitEntityHandle, unitCombatDBRo);

			// Guards the division inside Fix.Ratio.
			if (maxHealth == 0)
			{
				return 0;
			}
			
			// Example: 37 of 120 gives Fix.Ratio(3700, 120), about 30.83, which the cast turns
			// into 30.
			return (int)Fix.Ratio(currentHealth * 100, maxHealth);
		}
	}
}
