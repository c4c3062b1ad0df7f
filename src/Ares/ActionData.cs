/*
 * A parameter bag for one action. It pairs an ActionGraph and its tags with a fixed set of typed
 * parameter slots: ints, percents, a range, a string, a bool, a resource type and references to
 * many data asset kinds. It also holds two optional FX references. The getters return the
 * serialized values unchanged, except for the status effect id, which is resolved from two
 * sources. Each FX address is exposed as an asset GUID string that is empty when the reference is
 * unassigned.
 */
using System;
using UnityEngine;
using LansaLix.SharedDataLoader;
using System.Collections.Generic;
using LansaLix;
using LansaLix.Ares;
using LansaLix.Ares.SharedSOs;

namespace LansaLix.Ares
{
    public sealed class ActionData : BaseData
    {
        [SerializeField] private ActionGraph actionGraph;
        [SerializeField] private List<ActionTagData> actionTags = new List<ActionTagData>();
        [SerializeField, Space] private int paramInt = 0;
        [SerializeField] private int paramInt2 = 0;
        /// <summary>
        /// The percent parameters default to 100, not 0, so an action that never sets them starts
        /// at 100.
        /// </summary>
        [SerializeField] private int paramPercent1 = 100;
        [SerializeField] private int paramPercent2 = 100;
        /// <summary>
        /// Defaults to Range(0, 3), so a new action has a non-empty range before any editing.
        /// </summary>
        [SerializeField] private Range paramRange = new Range(0, 3);
        [SerializeField, Localize] private string paramString = string.Empty;
        [SerializeField] private bool paramBool = false;
        /// <summary>
        /// Marked ReadOnly, so this id is not edited directly in the inspector.
        /// GetParamStatusEffectId uses it only when paramStatusEffectData is unassigned.
        /// </summary>
        [SerializeField, ReadOnly] private string paramStatusEffectId = string.Empty;
        [SerializeField] private ResourceType paramResourceType = ResourceType.NONE;
        /// <summary>
        /// There is no getter for this reference itself. It is read only through
        /// GetParamStatusEffectId, which returns its Guid.
        /// </summary>
        [SerializeField] private StatusEffectData paramStatusEffectData;
        [SerializeField] private StatData paramStatData;
        [SerializeField] private UnitData paramUnitData;
        [SerializeField] private InteractableData paramInteractableData;
        [SerializeField] private TotemData paramTotemData;
        [SerializeField] private PickupData paramPickupData;
        [SerializeField] private AbilityData paramAbilityData;
        [SerializeField] private PlayerRecordVariableData paramPlayerRecordVariableData;
        [SerializeField, ActionNodeProcsOnly] private ProcType paramProcType;
        [SerializeField] private LootTableData paramLootTableData;
        [SerializeField] private QuestSetData paramQuestSetData;
        [SerializeField] private StatusEffectProcPauseType statusEffectProcPauseType;
        [Tooltip("FX that can be triggered by this Action's Graph")] [SerializeField]
        private ComponentReferenceFxController vfx;
        [Tooltip("FX that can be triggered by this Action's Graph, but only if its causing damage")] [SerializeField]
        private ComponentReferenceFxDamageVictim damageFx;

        public string DebugName => $"{nameof(ActionData)}-{name} ({Guid})";

        public ActionGraph GetActionGraph() => actionGraph;
        public IReadOnlyList<ActionTagData> GetActionTags() => actionTags;

        public int GetParamInt() => paramInt;
        public int GetParamInt2() => paramInt2;
        public int GetParamPercent1() => paramPercent1;
        public int GetParamPercent2() => paramPercent2;
        public Range GetParamRange() => paramRange;
        public string GetParamString() => paramString;
        public bool GetParamBool() => paramBool;
        /// <summary>
        /// Prefers the assigned asset over the stored string. If paramStatusEffectData is set, its
        /// Guid is returned and paramStatusEffectId is ignored, even if the two differ. If it is
        /// null, the stored string is returned, which may be empty.
        /// </summary>
        public string GetParamStatusEffectId()
        {
            if (paramStatusEffectData != null)
            {
                return paramStatusEffectData.Guid;
            }
            return paramStatusEffectId;
        }

        public ResourceType GetParamResourceType() => paramResourceType;
        public StatData GetParamStatData() => paramStatData;
        public UnitData GetParamUnitData() => paramUnitData;
        public InteractableData GetParamInteractableData() => paramInteractableData;
        public TotemData GetParamTotemData() => paramTotemData;
        public PickupData GetParamPickupData() => paramPickupData;
        public AbilityData GetParamAbilityData() => paramAbilityData;
        public PlayerRecordVariableData GetParamPlayerRecordVariableData () => paramPlayerRecordVariableData;

        public ProcType GetParamProcType() => paramProcType;
        public LootTableData GetParamLootTableData() => paramLootTableData;

        /// <summary>
        /// A null reference or a null AssetGUID both give an empty string, so callers can test for
        /// absence with string.IsNullOrEmpty instead of checking for null.
        /// </summary>
        public string AssetAddressGenericFx => vfx?.AssetGUID ?? string.Empty;

        public string AssetAddressDamageFx => damageFx?.AssetGUID ?? string.Empty;

        public QuestSetData GetParamQuestSetData() => paramQuestSetData;

        public StatusEffectProcPauseType GetStatusEffectProcPauseType() => statusEffectProcPauseType;
    }
}
