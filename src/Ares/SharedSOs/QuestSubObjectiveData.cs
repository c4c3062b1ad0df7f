/*
 * Configures one quest sub-objective. It names the player record variable that tracks it and a
 * base target count with optional scaling by player count. It also lists the requirements that
 * progress must meet: stage, items, abilities, status effects, difficulty, tier, ranked mode,
 * combat, party-wide rules, player record conditions, and valid targets and sources. Nested
 * objects group the interaction, map choice, item collection and character class settings, and
 * completion blockers carry their own progress lifetime. GetRequiredProgressForPlayerCount turns
 * the base count into the target for a given party size.
 */
using System;
using System.Collections.Generic;
using FixedPointy;
using LansaLix;
using LansaLix.Ares.SharedSOs.WorldGen;
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs {

[Serializable]
public sealed class QuestSubObjectiveData {
    public string Id => id;
    public string Description => description;
    public PlayerRecordVariableData PlayerRecord => playerRecord;
    public bool SharedSubObjective => sharedSubObjective;
    public bool ShowCount => showCount;
    public LootData ItemToClearUponCompletion => itemToClearUponCompletion;
    public QuestSubObjectiveInteractionData InteractionData => interactionData;
    public QuestSubObjectiveMapChoiceTowardsObjectiveData MapTowardsObjectiveData => mapTowardsObjectiveData;
    public QuestSubObjectiveItemData ItemData => itemData;
    public QuestSubObjectiveCharacterClassData CharacterClassData => mainCharacterClassData;
    public string RequiredStage => requiredStage;
    public IReadOnlyList<string> RequiredItems => requiredItems;
    public IReadOnlyList<string> RequiredAbilities => requiredAbilities;
    public IReadOnlyList<string> RequiredStatusEffects => requiredStatusEffects;
    public DifficultyTierData RequiredDifficultyTierData => requiredDifficultyTierData;
    public bool RequiredRankModeOnly => requiresRankedModeOnly;
    public int RequiredTier => requiredTier;
    public bool MustBeInCombat => mustBeInCombat;
    public bool RequirementsMustBeMetByAllPartyMembers => requirementsMustBeMetByAllPartyMembers;
    public bool ObfuscateSubobjectiveUntilCompleted => obfuscateSubobjectiveUntilCompleted;
    public List<PlayerRecordCondition> RequiredPlayerRecordConditions => requiredPlayerRecordConditions;
    public IReadOnlyList<UnitData> ValidTargets => validTargets;
    public IReadOnlyList<UnitData> ValidSources => validSources;
    public QuestSubObjectiveProgressLifetime ProgressLifetime => progressLifetime;
    public List<QuestSubObjectiveCompletionBlocker> BlockCompletionConditions => blockCompletionConditions;
    public QuestSubObjectiveProgressLifetime CompletionBlockerProgressLifetime => completionBlockerProgressLifetime;

    [SerializeField]
    [LocalizeAttribute(false)]
    private string description = string.Empty;
    [SerializeField]
    [AssertNotNull]
    private PlayerRecordVariableData playerRecord;
    [SerializeField]
    private bool sharedSubObjective;
    /// <summary>
    /// Multipliers indexed by player count minus one. When the list is empty, count is used
    /// unscaled. Only GetRequiredProgressForPlayerCount reads it.
    /// </summary>
    [SerializeField]
    private List<FixedPointy.Fix> countScalePerPlayerCount = new List<FixedPointy.Fix>();
    /// <summary>
    /// Base target before scaling. No property exposes it directly; it is available only through
    /// GetRequiredProgressForPlayerCount.
    /// </summary>
    [SerializeField]
    private int count;
    [SerializeField]
    private bool showCount;
    [SerializeField]
    private LootData itemToClearUponCompletion;
    /// <summary>
    /// The nested settings start as default instances, so InteractionData, MapTowardsObjectiveData,
    /// ItemData and CharacterClassData are not null on a freshly built object.
    /// </summary>
    [SerializeField]
    private QuestSubObjectiveInteractionData interactionData = new QuestSubObjectiveInteractionData();
    [SerializeField]
    private QuestSubObjectiveMapChoiceTowardsObjectiveData mapTowardsObjectiveData = new QuestSubObjectiveMapChoiceTowardsObjectiveData();
    [SerializeField]
    private QuestSubObjectiveItemData itemData = new QuestSubObjectiveItemData();
    [SerializeField]
    private QuestSubObjectiveCharacterClassData mainCharacterClassData = new QuestSubObjectiveCharacterClassData();
    /// <summary>
    /// Stored as the GUID string of a Stage asset rather than as a direct reference. The required
    /// items, abilities and status effects below follow the same pattern for their own asset types.
    /// </summary>
    [SerializeField]
    [ScriptableObjectToGuid("Required Stage", typeof(Stage))]
    private string requiredStage = string.Empty;
    [SerializeField]
    [ScriptableObjectToGuid("Required Items", typeof(EquipmentData))]
    private List<string> requiredItems = new List<string>();
    [SerializeField]
    [ScriptableObjectToGuid("Required Abilities", typeof(AbilityData))]
    private List<string> requiredAbilities = new List<string>();
    [SerializeField]
    [ScriptableObjectToGuid("Required Status Effects", typeof(StatusEffectData))]
    private List<string> requiredStatusEffects = new List<string>();
    [SerializeField]
    private DifficultyTierData requiredDifficultyTierData;
    [SerializeField]
    private bool requiresRankedModeOnly;
    [SerializeField]
    private int requiredTier;
    [SerializeField]
    private bool mustBeInCombat;
    [SerializeField]
    private bool requirementsMustBeMetByAllPartyMembers;
    [SerializeField]
    private bool obfuscateSubobjectiveUntilCompleted;
    [SerializeField]
    private List<PlayerRecordCondition> requiredPlayerRecordConditions = new List<PlayerRecordCondition>();
    [SerializeField]
    private List<UnitData> validTargets = new List<UnitData>();
    [SerializeField]
    private List<UnitData> validSources = new List<UnitData>();
    [SerializeField]
    private QuestSubObjectiveProgressLifetime progressLifetime;
    [Tooltip("When any of these Conditions are true, progress for this subObjective is blocked.")]
    [SerializeField]
    private List<QuestSubObjectiveCompletionBlocker> blockCompletionConditions = new List<QuestSubObjectiveCompletionBlocker>();
    [SerializeField]
    private QuestSubObjectiveProgressLifetime completionBlockerProgressLifetime;
    /// <summary>
    /// Read-only in the inspector; it is written only through SetId.
    /// </summary>
    [ReadOnly]
    [SerializeField]
    private string id = string.Empty;

    /// <summary>
    /// Sets guid of the SO. Only to be used from the editor!
    /// </summary>
    public void SetId(string setId) {
        EditorOnlySetter.Set(ref id, setId);
    }

    /// <summary>
    /// The player count maps to index playerCount - 1, clamped into the list. Example with scales
    /// [1, 1.5, 2] and count 10: 2 players use index 1 and give 15; 5 players clamp to index 2 and
    /// give 20; 0 or fewer players clamp to index 0 and give 10.
    /// </summary>
    public int GetRequiredProgressForPlayerCount(int playerCount) {
        if( countScalePerPlayerCount.Count > 0 ) {
            // The clamp covers both ends: counts at or below zero reuse the first multiplier, and
            // counts past the list's length reuse the last one.
            var indexToUse = Math.Clamp(playerCount - 1, 0, countScalePerPlayerCount.Count - 1);
            // The count is cast to Fix so that the multiply happens in fixed-point; ToInt then
            // converts the product back to an int.
            return (countScalePerPlayerCount[indexToUse] * (FixedPointy.Fix)count).ToInt();
        }
        return count;
    }
}
}
