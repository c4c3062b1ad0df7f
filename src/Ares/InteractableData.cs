/*
 * Holds the designer-authored data for a world interactable: asset references, collision and
 * selection shapes, costs, condition lists, an interaction state machine, loot, drafts and many
 * feature flags. Most members are getters that pass serialized fields straight through. Editable
 * setters go through EditorOnlySetter, while the AssetAddress setter throws. State lookups
 * delegate to the serialized InteractionStateMachine; when a lookup fails and expectToFind is
 * true, they log an assertion in the Gameplay group, then return false with an invalid handle or
 * null. TryGet helpers for merchant, sea breach and required-item data report whether those
 * optional references are present.
 */
using System;
using System.Collections.Generic;
using FixedPointy;
using LansaLix.Ares.WorldGen;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Serialization;
using LansaLix.Ares.SharedSOs;

namespace LansaLix.Ares
{
    [LocTable("SoInteractableDataStringTable")]
    public sealed class InteractableData : BaseData, IHasInteractionStates, ICollidable
    {
        public string NameKey
        {
            get => interactableName;
            // Assignment goes through EditorOnlySetter.Set by reference rather than writing the
            // field directly, as the other editable properties here do.
            set => EditorOnlySetter.Set(ref interactableName, value);
        }
        public string DescriptionKey => description;
        /// <summary>
        /// Joins the asset name, the raw name key and Guid; GetDebugName below is the variant that
        /// localizes the key first.
        /// </summary>
        public string DebugName => "InteractableData-" + name + " (" + NameKey + " " + Guid + ")";

        public string AssetAddress
        {
            // Returns the referenced asset's GUID, or an empty string when the reference is
            // unassigned.
            get => assetAddress?.AssetGUID ?? string.Empty;
            // Any assignment throws NotSupportedException, so this property can be read but never
            // set through this class.
            set => throw new NotSupportedException("This is only exposed for editor functionality.");
        }
        /// <summary>
        /// Empty string when no hover sprite is assigned or when its RuntimeKey is not a string.
        /// </summary>
        public string AssetAddressIcon => assetAddressChunkHoverSprite?.RuntimeKey as string ?? string.Empty;
        
        public CollisionData GetCollisionData() => collisionData;

        public void SetCollisionData(CollisionData setCollisionData) => EditorOnlySetter.Set(ref collisionData, setCollisionData);
        
        /// <summary>
        /// The flag and the override shape are exposed separately, and the shape field defaults to
        /// null, so a true flag alone does not guarantee a shape exists.
        /// </summary>
        public bool GetUseOverrideSelectionShape() => useSelectionShapeOverride;
        
        public SelectionShapeOverride GetSelectionShapeOverride() => selectionShapeOverride;
        
        public bool HasInteractionDistanceOverride() => hasInteractionDistanceOverride;
        public bool HideInCombat() => hideInCombat;
        /// <summary>
        /// Converted from the serialized wrapper on each call, with a default of 1;
        /// HasInteractionDistanceOverride reports separately whether the override is set.
        /// </summary>
        public Fix GetInteractionDistanceOverride() => interactionDistanceOverride.ToFix();

        public IReadOnlyList<PurchasableDataCurrencyCost> CurrencyCost => currencyCost;
        
        /// <summary>
        /// Returns true at the first cost above zero, or when showFreeCost is set even if every
        /// cost is zero. Example: costs [0, 0] with showFreeCost false give false; costs [0, 5]
        /// give true after checking the second entry; an empty list gives whatever showFreeCost
        /// holds.
        /// </summary>
        public bool HasCurrencyCost()
        {
            bool currencyCostIsNonZero = false;
            foreach (var cost in currencyCost)
            {
                if (cost.CurrencyCost > 0)
                {
                    currencyCostIsNonZero = true;
                    // One positive cost settles the answer, so the scan stops early.
                    break;
                }
            }

            return currencyCostIsNonZero || showFreeCost;
        }
        /// <summary>
        /// These condition lists are returned as stored; this class does not evaluate any condition
        /// itself.
        /// </summary>
        public IReadOnlyList<PlayerRecordCondition> TransitionGatingPlayerRecordConditions =>
            transitionGatingPlayerRecordConditions;
        public IReadOnlyList<PlayerRecordCondition> TransitionGatingPlayerRecordConditionsAnyPlayerCanMeet =>
            transitionGatingPlayerRecordConditionsAnyPlayerCanMeet;
        public IReadOnlyList<PlayerRecordCondition> PlayerRecordTransitionTriggers => 
            playerRecordTransitionTriggers;

        public IReadOnlyList<PlayerRecordVariableData> PlayerRecordsToUpdateOnTransition => 
            playerRecordsToUpdateOnTransition;

        /// <summary>
        /// The field starts as a new instance, and TryGetTransitionGatingRequireItemData reads its
        /// ItemData directly, so the field must stay non-null.
        /// </summary>
        public InteractionRequireItemCondition TransitionGatingRequireItemCondition => transitionGatingRequireItemCondition;
        
        public string RequirementsText => requirementsText;
        public bool HideRequirementsText => hideRequirementsText;
        public bool IsNpcInteractable
        {
            get => isNpcInteractable;
            set => EditorOnlySetter.Set(ref isNpcInteractable, value);
        }
        public bool IsNpcInteractableKwill
        {
            get => isNpcInteractableKwill;
            set => EditorOnlySetter.Set(ref isNpcInteractableKwill, value);
        }
        public bool IsVisibleToKwills
        {
            get => isVisibleToKwills;
            set => EditorOnlySetter.Set(ref isVisibleToKwills, value);
        }

        /// <summary>
        /// Exclusive and shared loot tables are separate fields; either may be unassigned, and then
        /// its getter returns null.
        /// </summary>
        public LootTableData GetExclusiveLootTableData()
        {
            return lootTableData;
        }

        public LootTableData GetSharedLootTableData()
        {
            return sharedLootTableData;
        }

        public StatusEffectEntryData GetStatusEffectEntryData()
        {
            return statusEffectEntryData;
        }

        public TargetInfo GetActionTargetInfo()
        {
            return actionTargetInfo;
        }

        public IReadOnlyList<ActionDataWrapper> GetActionDataWrappers()
        {
            return actionDataWrappers;
        }
        
        /// <summary>
        /// A second action list kept apart from actionDataWrappers and returned unchanged; both
        /// default to empty lists.
        /// </summary>
        public IReadOnlyList<ActionDataWrapper> GetActionDataWrappersForRollFailure()
        {
            return actionDataWrappersForRollFailure;
        }

        public bool IsSegmentPortal => isSegmentPortal;
        public Stage StageToTransitionTo => stageToTransitionTo;
        public PassiveUpgradeDraftData PassiveUpgradeDraftData => passiveUpgradeDraftData;
        public ItemDraftData ItemDraftData => itemDraftData;
        public AbilityDraftData AbilityDraftData => abilityDraftData;
        public AbilityUpgradeDraftData AbilityUpgradeDraftData => abilityUpgradeDraftData;
        public AbilityAscensionDraftData AbilityAscensionDraftData => abilityAscensionDraftData;
        public bool SpawnLootOnPlayer => spawnLootOnPlayer;
        public bool RollRandomRunOnlyQuest => rollRandomRunOnlyQuest;
        public bool ShowFreeCost => showFreeCost;
        public string GameplayTagForChunkSelection => gameplayTagForChunkSelection;
        public VillainData VillainData => villainData;
        public RarityType AbilityUpgradeDraftBaseRarity => abilityUpgradeDraftBaseRarity;
        public RarityType AbilityUpgradeDraftMaxRarity => abilityUpgradeDraftMaxRarity;
        public RarityType PassiveUpgradeDraftBaseRarity => passiveUpgradeDraftBaseRarity;
        public RarityType PassiveUpgradeDraftMaxRarity => passiveUpgradeDraftMaxRarity;
        public IReadOnlyList<PassiveUpgradeRarityBoost> PassiveUpgradeRarityBoosts => passiveUpgradeRarityBoosts;
        public int NumAbilitiesToUpgrade => numAbilitiesToUpgrade;
        public int NumUpgradesToApply => numUpgradesToApply;
        public RunType RunType => runType;
        public bool IsSummoner => isSummoner;
        public InteractableData Summoner => summoner;
        public string SeaBreachFeedbackTextKey => seaBreachFeedbackText;
        public CharacterClassData DailyChallengeClass => dailyChallengeClass;
        public DecorationData QuestPromptRedirect => questPromptRedirect;
        public bool HideFromRewardDisplay => hideFromRewardDisplay;
        public UniqueInteractionType UniqueInteractionPrompt => uniqueInteractionType;
        public IReadOnlyList<ActionDataWrapper> EquipmentModificationActionWrappers => equipmentModificationActionWrappers;
        public RarityType MinEquipmentModificationRarity => minEquipmentModificationRarity;
        public RarityType MaxEquipmentModificationRarity => maxEquipmentModificationRarity;
        public VestigeModificationType VestigeModificationType => vestigeModificationType;
        public bool AllowUntouchableModification => allowUntouchableModification;
        public bool RequireModificationTaken => requireModificationTaken;

        /// <summary>
        /// Always outputs the field, even when it is null. The assert fires only when the machine
        /// is missing and expectToFind is true, so pass false for optional lookups.
        /// </summary>
        public bool TryGetInteractionStateMachine(out InteractionStateMachine stateMachine, bool expectToFind = true)
        {
            stateMachine = interactionStateMachine;
            bool result = interactionStateMachine != null;
            Log.Assert(
                LogGroups.Gameplay,
                result || !expectToFind,
                "State machine not found in InteractableData " + interactableName + " (" + Guid + ")"
            );
            return result;
        }

        public bool TryGetDefaultInteractionStateHandle(out InteractionStateHandle stateHandle, bool expectToFind = true)
        {
            // Short-circuiting keeps a null machine from being dereferenced; on success, the
            // machine's own lookup fills stateHandle.
            if (interactionStateMachine != null && interactionStateMachine.TryGetDefaultInteractionStateHandle(out stateHandle))
            {
                return true;
            }
            
            // Reached when there is no machine or the machine has no default state; asserts only
            // if the caller expected to find one.
            Log.Assert(
                LogGroups.Gameplay, 
                expectToFind is false,
                "Default state not found in InteractableData " + interactableName + " (" + Guid + ")"
                );
            // Overwrites anything a failed machine lookup wrote, so callers always get the invalid
            // handle when the result is false.
            stateHandle = InteractionStateHandle.StateHandleInvalid;
            return false;
        }
        
        public IReadOnlyList<InteractionStateConditions> InitialInteractionStateOverrides =>  initialInteractionStateOverrides;

        /// <summary>
        /// The state a player's own instance starts in: the default state, as the initial-state
        /// overrides carry no conditions that could pick another.
        /// </summary>
        public bool TryGetInitialInteractionStateHandle(EntityHandle playerUnitHandle, WorldEngine.IReadonly worldEngineRo, WorldState.IReadonly worldStateRo, SharedDataLoader.AssetLibrary assetLibrary, out InteractionStateHandle stateHandle)
        {
            // Passes expectToFind false, so a missing default state returns false with the invalid
            // handle and no assertion.
            return TryGetDefaultInteractionStateHandle(out stateHandle, expectToFind: false);
        }
        
        public bool TryGetInteractionStateTransition(InteractionStateTransitionHandle handle, out InteractionStateTransition transition, bool expectToFind = true)
        {
            // expectToFind is passed on to the machine's lookup and also decides whether the
            // assertion below fires.
            if (interactionStateMachine != null
                && interactionStateMachine.TryGetInteractionStateTransition(handle, out transition, expectToFind))
            {
                return true;
            }
            // The message includes the handle, name key and Guid, so a failed lookup can be traced
            // to its asset.
            Log.Assert(LogGroups.Gameplay, 
                expectToFind is false,
                $"Transition {handle} not found in InteractableData {interactableName} ({Guid})"
                );
            // Nulls the out value on failure, replacing anything the machine lookup may have
            // written.
            transition = null;
            return false;
        }
        
        public void SetInteractionStateMachine(InteractionStateMachine machine)
        {
            EditorOnlySetter.Set(ref interactionStateMachine, machine);
        }

        /// <summary>
        /// Outputs the merchant reference as it is and returns whether it is assigned; the sea
        /// breach lookup below works the same way.
        /// </summary>
        public bool TryGetMerchantData(out MerchantData value)
        {
            value = merchantData;

            return merchantData != null;
        }

        public bool TryGetSeaBreachEventData(out SeaBreachEventData value)
        {
            value = seaBreachEventData;
            
            return seaBreachEventData != null;
        }

        public bool TryGetTransitionGatingRequireItemData(out IItemable item)
        {
            // Succeeds only when the condition names an item and that item's TryGetLoot yields an
            // IItemable; the loot type output is not used.
            if (transitionGatingRequireItemCondition.ItemData != null
                && transitionGatingRequireItemCondition.ItemData.TryGetLoot(out item, out var lootType))
            {
                return true;
            }

            // Needed because the out parameter is unassigned when ItemData is null, and a failed
            // TryGetLoot may have written a non-null value.
            item = null;
            return false;
        }

        /// <summary>
        /// Same format as DebugName, but passes NameKey through the caller's localization function,
        /// so the output shows the display string instead of the key.
        /// </summary>
        public string GetDebugName(Func<string, string> localizeNameFn)
        {
            return "InteractableData-" + name + " (" + localizeNameFn(NameKey) + " " + Guid + ")";
        }
        
        [SerializeField]
        [AssertNotNull]
        private AssetReference assetAddress;
        
        [SerializeField]
        private AssetReferenceSprite assetAddressChunkHoverSprite;

        [Localize]
        [SerializeField]
        private string interactableName = string.Empty;
        
        [Description]
        [Localize]
        [SerializeField]
        private string description = string.Empty;

        [SerializeField]
        private FixWrapper interactionDistanceOverride = new FixWrapper(1f);

        /// <summary>
        /// Default collision uses CollisionType.IsEnvironment with CollisionShape.Box.
        /// </summary>
        [SerializeField]
        private CollisionData collisionData = new CollisionData(CollisionType.IsEnvironment, CollisionShape.Box, 1, 1, 1);

        /// <summary>
        /// Costs default to an empty list, which HasCurrencyCost treats as no cost.
        /// </summary>
        [SerializeField]
        private List<PurchasableDataCurrencyCost> currencyCost = new List<PurchasableDataCurrencyCost>();
        
        /// <summary>
        /// May be null; both lookups above that delegate to it check for null first.
        /// </summary>
        [SerializeField]
        private InteractionStateMachine interactionStateMachine;
        
        [SerializeField]
        private List<PlayerRecordCondition> transitionGatingPlayerRecordConditions = new List<PlayerRecordCondition>();
        
        [SerializeField]
        private List<PlayerRecordCondition> transitionGatingPlayerRecordConditionsAnyPlayerCanMeet = new List<PlayerRecordCondition>();

        [SerializeField]
        private List<PlayerRecordCondition> playerRecordTransitionTriggers = new List<PlayerRecordCondition>();

        [SerializeField]
        private List<PlayerRecordVariableData> playerRecordsToUpdateOnTransition = new List<PlayerRecordVariableData>();

        [SerializeField]
        private InteractionRequireItemCondition transitionGatingRequireItemCondition = new InteractionRequireItemCondition();

        [Localize]
        [SerializeField]
        private string requirementsText = string.Empty;

        [SerializeField]
        private List<InteractionStateConditions> initialInteractionStateOverrides = new List<InteractionStateConditions>();

        /// <summary>
        /// Nested serialized objects start as fresh instances, so a newly constructed asset begins
        /// with non-null values.
        /// </summary>
        [SerializeField]
        private StatusEffectEntryData statusEffectEntryData = new StatusEffectEntryData();

        [SerializeField]
        private TargetInfo actionTargetInfo = new TargetInfo();

        [SerializeField]
        private List<ActionDataWrapper> actionDataWrappers = new List<ActionDataWrapper>();
        
        [SerializeField]
        private List<ActionDataWrapper> actionDataWrappersForRollFailure = new List<ActionDataWrapper>();

        /// <summary>
        /// [Space] only adds spacing in the inspector before the NPC and visibility flags.
        /// </summary>
        [Space]
        [SerializeField]
        private bool isNpcInteractable;

        [SerializeField]
        private bool isNpcInteractableKwill;

        [SerializeField]
        private bool isVisibleToKwills = false;

        [SerializeField]
        private bool hasInteractionDistanceOverride;

        [SerializeField]
        private bool hideInCombat = false;

        /// <summary>
        /// Localized key exposed as SeaBreachFeedbackTextKey.
        /// </summary>
        [Localize]
        [SerializeField]
        private string seaBreachFeedbackText = string.Empty;

        /// <summary>
        /// ConnectionDescriptorReference with type GameplayTag marks this string as a gameplay tag
        /// reference; it defaults to empty.
        /// </summary>
        [ConnectionDescriptorReference(ConnectionDescriptorType.GameplayTag)]
        [SerializeField]
        private string gameplayTagForChunkSelection = string.Empty;
        
        /// <summary>
        /// Base and max rarities for both draft kinds default to Common, so an unedited asset has
        /// base equal to max.
        /// </summary>
        [SerializeField]
        private RarityType abilityUpgradeDraftBaseRarity = RarityType.Common;

        [SerializeField]
        private RarityType abilityUpgradeDraftMaxRarity = RarityType.Common;

        [SerializeField]
        private RarityType passiveUpgradeDraftBaseRarity = RarityType.Common;

        [SerializeField]
        private RarityType passiveUpgradeDraftMaxRarity = RarityType.Common;
        
        /// <summary>
        /// Starts as an empty list and is exposed read-only through PassiveUpgradeRarityBoosts.
        /// </summary>
        [SerializeField]
        private List<PassiveUpgradeRarityBoost> passiveUpgradeRarityBoosts = new List<PassiveUpgradeRarityBoost>();

        [Tooltip("Allows overriding the collision shape used for raycast selection of this interactable")]
        [SerializeField]
        private bool useSelectionShapeOverride = false;

        [Tooltip("Collision data used for raycast selection of this interactable")]
        [SerializeField]
        private SelectionShapeOverride selectionShapeOverride = null;

        [Header("Inventory Modifications")]
        [SerializeField]
        private List<ActionDataWrapper> equipmentModificationActionWrappers = new List<ActionDataWrapper>();

        [SerializeField]
        private bool hideRequirementsText;

        [SerializeField]
        private LootTableData lootTableData;

        [SerializeField]
        private LootTableData sharedLootTableData;

        [SerializeField]
        private MerchantData merchantData;
        
        [SerializeField]
        private SeaBreachEventData seaBreachEventData;
        
        [SerializeField]
        private bool rollRandomRunOnlyQuest = false;

        /// <summary>
        /// Also makes HasCurrencyCost return true when every cost is zero.
        /// </summary>
        [SerializeField]
        private bool showFreeCost;

        [SerializeField]
        private bool isSegmentPortal = false;

        [SerializeField]
        private Stage stageToTransitionTo;

        [SerializeField]
        private PassiveUpgradeDraftData passiveUpgradeDraftData;

        [SerializeField]
        private ItemDraftData itemDraftData;

        [SerializeField]
        private AbilityDraftData abilityDraftData;

        [SerializeField]
        private AbilityUpgradeDraftData abilityUpgradeDraftData;

        [SerializeField]
        private AbilityAscensionDraftData abilityAscensionDraftData;

        [SerializeField]
        private bool spawnLootOnPlayer;

        [SerializeField]
        private VillainData villainData;

        /// <summary>
        /// Plain ints with no range check here; zero or negative values pass through unchanged.
        /// </summary>
        [SerializeField]
        private int numAbilitiesToUpgrade;
        
        [SerializeField]
        private int numUpgradesToApply;
        
        [Space]
        [SerializeField]
        private bool isSummoner;
        
        /// <summary>
        /// Points to another InteractableData asset and is exposed through Summoner, separate from
        /// the IsSummoner flag.
        /// </summary>
        [SerializeField]
        private InteractableData summoner;

        [SerializeField]
        private RunType runType;

        [SerializeField]
        private CharacterClassData dailyChallengeClass;

        [SerializeField]
        private DecorationData questPromptRedirect;

        [SerializeField]
        private bool hideFromRewardDisplay;

        [SerializeField]
        private UniqueInteractionType uniqueInteractionType;

        [SerializeField]
        private VestigeModificationType vestigeModificationType;

        /// <summary>
        /// Min and max modification rarities are stored separately, and this class does not enforce
        /// that min is at most max.
        /// </summary>
        [SerializeField]
        private RarityType minEquipmentModificationRarity;

        [SerializeField]
        private RarityType maxEquipmentModificationRarity;

        [SerializeField]
        private bool allowUntouchableModification;

        /// <summary>
        /// Exposed as RequireModificationTaken; like the other bool flags without an initializer
        /// here, it defaults to false.
        /// </summary>
        [SerializeField]
        private bool requireModificationTaken;
    }
}
