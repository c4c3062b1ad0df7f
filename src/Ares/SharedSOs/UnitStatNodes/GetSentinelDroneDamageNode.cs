/*
 * Computes one integer damage total for the value output. It walks the caster's status effects and
 * sums a damage figure for each instance whose id matches the status input. Each matching instance
 * is scored against its own source unit: the base damage port plus that source's damage stat,
 * scaled by one plus the sum of the tag-matched stat multipliers, then floored. The target's
 * resistance stat reduces the summed total once, at the end, and that result is rounded up.
 */
using FixedPointy;
using LansaLix.SharedDataLoader.UnityEngine;
using LansaLix.SharedDataLoader.XNode;

namespace LansaLix.Ares.SharedSOs.UnitStatNodes
{
	[Node.NodeTint("#A000A0")]
	public sealed class GetSentinelDroneDamageNode : ActionNodeBase, IActionNodeInteger
	{
		[SerializeField, Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Override)]
		[ActionNodePortCanBeNull]
		PortEntityHandle targetEntityHandle = new PortEntityHandle();

		[SerializeField, Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Override)]
		PortInteger baseDamage = new PortInteger();

		[SerializeField, Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Override)]
		PortStatData sentinelDroneDamageStat = new PortStatData();

		[SerializeField, Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Override)]
		PortStatusEffectId statusEffectId = new PortStatusEffectId();

		[SerializeField, Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Override)]
		PortActionTags actionTags = new PortActionTags();
		
		[SerializeField, Output(Node.ShowBackingValue.Never, Node.ConnectionType.Multiple)]
		PortInteger value = new PortInteger();

		public override string GetDescription()
		{
			return "Returns the calculated amount for a sentinel drone damage attack from all sources";
		}

		/// <summary>
		/// Any port name other than the value output yields 0.
		/// </summary>
		public int GetInteger(string portName, ActionNodeMethodParameters methodParams)
		{
			if (portName != nameof(value))
			{
				return 0;
			}

			UnitCombatDB.IReadonly unitCombatDBRo = methodParams.worldStateRo.GetUnitCombatDBRo();
			StatusEffectDB.IReadonly statusEffectDBRo = methodParams.worldStateRo.GetStatusEffectDBRo();
			GlobalGameData gameConfigData = methodParams.assetLibrary.GetOrLoadGlobalGameData();
			EntityHandle casterEntityHandle = methodParams.casterEntityHandle;
			string statusEffectIdPortInput = GetPortStatusEffectId(nameof(statusEffectId), methodParams);
			EntityHandle targetEntityHandle = GetPortEntityHandle(nameof(targetEntityHandle), methodParams);
			string sentinelDroneDamageStatDataPortInput = GetPortStatData(nameof(sentinelDroneDamageStat), methodParams);
			int initialDamage = GetPortInteger(nameof(baseDamage), methodParams);
			// A fresh list filled by GetPortActionTags; the tag loop below only counts stat tag
			// entries whose action tag guid appears in it.
			System.Collections.Generic.List<string> actionTagsPortInput = new System.Collections.Generic.List<string>();
			GetPortActionTags(nameof(actionTags), methodParams, actionTagsPortInput);

			int damageAmount = 0;

			// The loop runs over statuses on the caster, not the target. With no matching instance
			// the total stays 0, and the resistance step keeps it at 0.
			foreach (StatusEffectState.IReadOnly statusInstance in statusEffectDBRo.GetStatusEffects(casterEntityHandle))
			{
				if (statusInstance.StatusDataId != statusEffectIdPortInput)
				{
					continue;
				}

				EntityHandle sourceEntityHandle = statusInstance.SourceUnitEntityHandle;
				int attackDamage = initialDamage + unitCombatDBRo.GetFunctionalStat(sourceEntityHandle, sentinelDroneDamageStatDataPortInput);
				Fix damageModifierValue = 0;

				foreach (StatTagData.StatTagDataEntry statTagDataEntry in gameConfigData.GetStatTagData().StatTagEntries)
				{
					if (actionTagsPortInput.Contains(statTagDataEntry.GetActionTag().Guid))
					{
						int stat = unitCombatDBRo.GetFunctionalStat(sourceEntityHandle, statTagDataEntry.GetStatData().Guid);
						// Negative tag stats are raised to 0, so a tag can add to the multiplier
						// but never lower it below one.
						stat = System.Math.Max(stat, 0);
						damageModifierValue += stat * statTagDataEntry.GetDamageMultiplier();
					}
				}

				// Example: a base of 10 plus a source stat of 5 gives 15. Two matching tags adding
				// 0.1 each give a modifier of 0.2, so 15 × 1.2 = 18 after the floor.
				attackDamage = (int)FixMath.Floor((attackDamage * (Fix.One + damageModifierValue)));
				damageAmount += attackDamage;
			}

			// Resistance is read from the target under a fixed stat id and clamped to 0..100, so
			// the factor below stays between 0 and 1.
			Fix resistStat = FixMath.Clamp(unitCombatDBRo.GetFunctionalStat(targetEntityHandle, "pq6hlsOe"), 0, 100);
			// Example: a total of 18 with resistance 25 gives 18 × 0.75 = 13.5, which rounds up to
			// 14. Resistance 100 always gives 0.
			damageAmount = (int)FixMath.Ceiling((damageAmount * (Fix.One - resistStat / 100)));

			return damageAmount;
		}
	}
}
