/*
 * Stores the inputs of one action: its ActionGraph, action tags and a fixed set of typed parameter
 * slots. The slots hold ints, percentages, a fixed-point range, a string, a bool and references to
 * status effect, stat, unit, interactable, totem, pickup, ability, record variable, loot table and
 * quest set data. It also stores a proc type, a proc pause type and two FX references. Each getter
 * returns its slot unchanged, except the status effect id, which prefers an assigned asset's Guid
 * over the stored string.
 */
namespace LansaLix.Ares.SharedSOs;

using System.Collections.Generic;
using FixedPointy;
using LansaLix.SharedDataLoader;
using LansaLix.SharedDataLoader.UnityEngine;

public sealed class ActionData : BaseData
{
	[SerializeField]
	private List<ActionTagData> actionTags = new List<ActionTagData>();

	[SerializeField]
	private ActionGraph actionGraph;

	[Space]
	[SerializeField]
	private int paramInt;

	[SerializeField]
	private int paramInt2;

	/// <summary>
	/// Both percentage slots default to 100, while the plain int slots default to 0.
	/// </summary>
	[SerializeField]
	private int paramPercent1 = 100;

	[SerializeField]
	private int paramPercent2 = 100;

	/// <summary>
	/// Defaults to a Range from 0 to 3, expressed as Fix fixed-point values.
	/// </summary>
	[SerializeField]
	private Range paramRange = new Range((Fix)0, (Fix)3);

	[SerializeField]
	[Localize(false)]
	private string paramString = string.Empty;

	[SerializeField]
	private bool paramBool;

	[SerializeField]
	private StatusEffectData paramStatusEffectData;

	/// <summary>
	/// Marked ReadOnly for the inspector; GetParamStatusEffectId reads it only when
	/// paramStatusEffectData is not assigned.
	/// </summary>
	[SerializeField]
	[ReadOnly]
	private string paramStatusEffectId = string.Empty;

	[SerializeField]
	private StatData paramStatData;

	[SerializeField]
	private ResourceType paramResourceType = ResourceType.NONE;

	[SerializeField]
	private UnitData paramUnitData;

	[SerializeField]
	private InteractableData paramInteractableData;

	[SerializeField]
	private TotemData paramTotemData;

	[SerializeField]
	private PickupData paramPickupData;

	[SerializeField]
	private AbilityData paramAbilityData;

	[SerializeField]
	private PlayerRecordVariableData paramPlayerRecordVariableData;

	[SerializeField]
	[ActionNodeProcsOnly]
	private ProcType paramProcType;

	[SerializeField]
	private LootTableData paramLootTableData;
	
	[SerializeField]
	private QuestSetData paramQuestSetData;
	
	[SerializeField]
	private StatusEffectProcPauseType statusEffectProcPauseType;

	[SerializeField]
	[Tooltip("FX that can be triggered by this Action's Graph")]
	private ComponentReferenceFxController vfx;

	[SerializeField]
	[Tooltip("FX that can be triggered by this Action's Graph, but only if its causing damage")]
	private ComponentReferenceFxDamageVictim damageFx;

	public string DebugName => "ActionData-" + name + " ("  + Guid + ")";

	public ActionGraph GetActionGraph()
	{
		return this.actionGraph;
	}

	public IReadOnlyList<ActionTagData> GetActionTags()
	{
		return this.actionTags;
	}

	public int GetParamInt()
	{
		return this.paramInt;
	}

	public int GetParamInt2()
	{
		return this.paramInt2;
	}

	public int GetParamPercent1()
	{
		return this.paramPercent1;
	}

	public int GetParamPercent2()
	{
		return this.paramPercent2;
	}

	public Range GetParamRange()
	{
		return this.paramRange;
	}

	public string GetParamString()
	{
		return this.paramString;
	}

	public bool GetParamBool()
	{
		return this.paramBool;
	}

	/// <summary>
	/// An assigned asset wins and its Guid is returned, ignoring the stored string. With no asset,
	/// the string is returned, which may be empty.
	/// </summary>
	public string GetParamStatusEffectId()
	{
		if (this.paramStatusEffectData != null)
		{
			return this.paramStatusEffectData.Guid;
		}

		return this.paramStatusEffectId;
	}

	public ResourceType GetParamResourceType()
	{
		return this.paramResourceType;
	}

	public StatData GetParamStatData()
	{
		return this.paramStatData;
	}

	public UnitData GetParamUnitData()
	{
		return this.paramUnitData;
	}

	public InteractableData GetParamInteractableData()
	{
		return this.paramInteractableData;
	}

	public TotemData GetParamTotemData()
	{
		return this.paramTotemData;
	}

	public PickupData GetParamPickupData()
	{
		return this.paramPickupData;
	}

	public AbilityData GetParamAbilityData()
	{
		return this.paramAbilityData;
	}

	public PlayerRecordVariableData GetParamPlayerRecordVariableData()
	{
		return this.paramPlayerRecordVariableData;
	}

	public ProcType GetParamProcType()
	{
		return this.paramProcType;
	}

	public LootTableData GetParamLootTableData()
	{
		return this.paramLootTableData;
	}

	/// <summary>
	/// Both FX addresses come from each reference's AssetGUID and are empty strings when that
	/// reference is missing.
	/// </summary>
	public string AssetAddressGenericFx => this.vfx?.AssetGUID ?? string.Empty;

	public string AssetAddressDamageFx => this.damageFx?.AssetGUID ?? string.Empty;

	public QuestSetData GetParamQuestSetData()
	{
		return this.paramQuestSetData;
	}

	public StatusEffectProcPauseType GetStatusEffectProcPauseType()
	{
		return this.statusEffectProcPauseType;
	}
}
