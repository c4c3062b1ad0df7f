/*
 * Groups AbilityData assets into one referenceable asset, exposed only as a read-only list.
 */
namespace LansaLix.Ares.SharedSOs;

using System.Collections.Generic;
using LansaLix.SharedDataLoader.UnityEngine;

public class AbilityListData : BaseData
{
	[SerializeField]
	private List<AbilityData> abilities = new List<AbilityData>();

	public IReadOnlyList<AbilityData> Abilities => this.abilities;
}
