/*
 * Configures a world interactable as an asset: name and description keys, prefab address,
 * collision and selection shapes, interaction distance, currency costs, player-record gates and
 * triggers, loot, merchant and sea-breach data, actions, draft settings and equipment-modification
 * rules. Most members are read-only views of serialized fields. A few setters route through
 * EditorOnlySetter, and the AssetAddress setter throws. State and transition lookups go through
 * the referenced InteractionStateMachine. The Try methods return false with an invalid or null
 * output when the machine or the requested entry is absent, and they assert unless expectToFind is
 * false.
 */
using System.Collections.Generic;
using FixedPointy;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace LansaLix.Ares.SharedSOs
{
    [LocTable("SoInteractableDataStringTable")]
    public sealed class InteractableData : BaseData, IHasInteractionStates
    {
        [Localize(false)]
        [SerializeField]
        private string interactableName = string.Empty;
        [Localize(false)]
        [Description]
        [SerializeField]
        private string description = string.Empty;
        /// <summary>
        /// Marked AssertNotNull, yet AssetAddress still falls back to an empty string when this
        /// reference is missing.
        /// </summary>
        [SerializeField, AssertNotNull]
        private AssetReference assetAddress;
        /// <summary>
        /// Defaults to 1. GetInteractionDistanceOverride returns this value whether or not
        /// hasInteractionDistanceOverride is set, because the flag and the value are read through
        /// separate methods.
        /// </summary>
        [SerializeField]
        private FixWrapper interactionDistanceOverride = new FixWrapper(1f);
        /// <summary>
        /// Defaults to a dynamic sphere; GetCollisionData returns it and SetCollisionData replaces
        /// it through EditorOnlySetter.
        /// </summary>
        [SerializeField]
        private CollisionData collisionData = new CollisionData(CollisionType.Dynamic, CollisionShape.Sphere, 1f, 1f, 1f);
        [SerializeField]
        private List<PurchasableDataCurrencyCost> currencyCost = new List<PurchasableDataCurrencyCost>();
        /// <summary>
        /// A gate list with no qualifier, alongside a second one named for conditions any player
        /// can meet; this class only exposes both as read-only lists and never evaluates them.
        /// </summary>
        [SerializeField]
        private List<PlayerRecordCondition> transitionGatingPlayerRecordConditions = new List<PlayerRecordCondition>();
        [SerializeField]
        private List<PlayerRecordCondition> transitionGatingPlayerRecordConditionsAnyPlayerCanMeet = new List<PlayerRecordCondition>();
        /// <summary>
        /// Conditions named as transition triggers, and the records to update on transition, are
        /// kept apart from the gating lists above.
        /// </summary>
        [SerializeField]
        private List<PlayerRecordCondition> playerRecordTransitionTriggers = new List<PlayerRecordCondition>();
        [SerializeField]
        private List<PlayerRecordVariableData> playerRecordsToUpdateOnTransition = new List<PlayerRecordVariableData>();
        [SerializeField]
        private InteractionRequireItemCondition transitionGatingRequireItemCondition = new InteractionRequireItemCondition();
        [Localize(false)]
        [SerializeField]
        private string requirementsText = string.Empty;
        /// <summary>
        /// Optional. Every state and transition lookup below goes through this reference and fails
        /// when it is unassigned.
        /// </summary>
        [SerializeField]
        private InteractionStateMachine interactionStateMachine;
        /// <summary>
        /// isSummoner and summoner are independent fields; nothing here checks that summoner is set
        /// when isSummoner is true.
        /// </summary>
        [SerializeField, Space]
        private bool isSummoner;
        [SerializeField]
        private InteractableData summoner;
        [SerializeField, Space]
        private bool isNpcInteractable;
        [SerializeField]
        private bool isNpcInteractableKwill;
        [SerializeField]
        private bool isVisibleToKwills;
        /// <summary>
        /// Read by HasInteractionDistanceOverride; the distance itself lives in
        /// interactionDistanceOverride.
        /// </summary>
        [SerializeField]
        private bool hasInteractionDistanceOverride;
        [SerializeField]
        private bool hideInCombat;
        /// <summary>
        /// Allows overriding the collision shape used for raycast selection of this interactable
        /// </summary>
        [Tooltip("Allows overriding the collision shape used for raycast selection of this interactable")]
        [SerializeField]
        private bool useSelectionShapeOverride;
        /// <summary>
        /// Collision data used for raycast selection of this interactable
        /// </summary>
        [Tooltip("Collision data used for raycast selection of this interactable")]
        [SerializeField]
        private SelectionShapeOverride selectionShapeOverride;
        /// <summary>
        /// Exposed read-only as InitialInteractionStateOverrides; this class never consults it when
        /// resolving the default state handle.
        /// </summary>
        [SerializeField]
        private List<InteractionStateConditions> initialInteractionStateOverrides = new List<InteractionStateConditions>();
        [SerializeField]
        private bool hideRequirementsText;
        /// <summary>
        /// The exclusive and the shared loot table are separate references, each returned by its
        /// own getter, and either may be null.
        /// </summary>
        [SerializeField]
        private LootTableData lootTableData;
        [SerializeField]
        private LootTableData sharedLootTableData;
        /// <summary>
        /// Returned only through TryGetMerchantData, which turns a null reference into a false
        /// result.
        /// </summary>
        [SerializeField]
        private MerchantData merchantData;

        [SerializeField]
        private SeaBreachEventData seaBreachEventData;

        [SerializeField]
        private StatusEffectEntryData statusEffectEntryData = new StatusEffectEntryData();

        [SerializeField]
        private TargetInfo actionTargetInfo = new TargetInfo();

        [SerializeField]
        private List<ActionDataWrapper> actionDataWrappers = new List<ActionDataWrapper>();

        /// <summary>
        /// A second action list, named for roll failure, kept apart from actionDataWrappers; both
        /// are returned unmodified.
        /// </summary>
        [SerializeField]
        private List<ActionDataWrapper> actionDataWrappersForRollFailure = new List<ActionDataWrapper>();

        [SerializeField]
        private bool rollRandomRunOnlyQuest;

        /// <summary>
        /// Also read by HasCurrencyCost, where it forces true even when every cost is zero or the
        /// list is empty.
        /// </summary>
        [SerializeField]
        private bool showFreeCost;
        
        [SerializeField]
        private bool isSegmentPortal;
        
        [SerializeField]
        private WorldGen.Stage stageToTransitionTo;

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

        [SerializeField, Localize(false)]
        private string seaBreachFeedbackText = string.Empty;

        /// <summary>
        /// ConnectionDescriptorReference ties this string to gameplay-tag descriptors; it is empty
        /// by default and is returned as stored.
        /// </summary>
        [SerializeField, ConnectionDescriptorReference(ConnectionDescriptorType.GameplayTag)]
        private string gameplayTagForChunkSelection = string.Empty;

        [SerializeField]
        private VillainData villainData;

        /// <summary>
        /// The base and max rarity pairs for ability and passive upgrade drafts all default to
        /// Common, and nothing here checks that base does not exceed max.
        /// </summary>
        [SerializeField]
        private RarityType abilityUpgradeDraftBaseRarity = RarityType.Common;  
        [SerializeField]
        private RarityType abilityUpgradeDraftMaxRarity = RarityType.Common;  
        [SerializeField]
        private RarityType passiveUpgradeDraftBaseRarity = RarityType.Common;  
        [SerializeField]
        private RarityType passiveUpgradeDraftMaxRarity = RarityType.Common;
        [SerializeField]
        private List<PassiveUpgradeRarityBoost> passiveUpgradeRarityBoosts = new List<PassiveUpgradeRarityBoost>();
        /// <summary>
        /// Both counts default to zero and are exposed as stored, with no range check.
        /// </summary>
        [SerializeField]
        private int numAbilitiesToUpgrade;
        [SerializeField]
        private int numUpgradesToApply;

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

        /// <summary>
        /// Header groups the following fields under Inventory Modifications in the inspector; the
        /// min and max rarity below are not checked against each other.
        /// </summary>
        [Header("Inventory Modifications")]
        [SerializeField]
        private List<ActionDataWrapper> equipmentModificationActionWrappers = new List<ActionDataWrapper>();
        [SerializeField]
        private VestigeModificationType vestigeModificationType;
        [SerializeField]
        private RarityType minEquipmentModificationRarity;
        [SerializeField]
        private RarityType maxEquipmentModificationRarity;
        [SerializeField]
        private bool allowUntouchableModification;
        [SerializeField]
        private bool requireModificationTaken;


        /// <summary>
        /// The getter returns the raw localization key; the setter routes through EditorOnlySetter
        /// instead of writing the field directly.
        /// </summary>
        public string NameKey
        {
            get => interactableName;
            set => EditorOnlySetter.Set(ref interactableName, value);
        }

        public string DescriptionKey => description;

        /// <summary>
        /// Same format as GetDebugName, but with the unlocalized key.
        /// </summary>
        public string DebugName => "InteractableData-" + name + " (" + NameKey + " " + Guid + ")";

        /// <summary>
        /// Returns the Addressables GUID of the prefab, or empty when unassigned; the setter always
        /// throws NotSupportedException.
        /// </summary>
        public string AssetAddress
        {
            get => assetAddress?.AssetGUID ?? string.Empty;
            set => throw new System.NotSupportedException("This is only exposed for editor functionality.");
        }

        [SerializeField]
        private AssetReferenceSprite assetAddressChunkHoverSprite;
        /// <summary>
        /// The chunk hover sprite serves as the icon; a missing sprite or a non-string RuntimeKey
        /// gives an empty string.
        /// </summary>
        public string AssetAddressIcon => assetAddressChunkHoverSprite?.RuntimeKey as string ?? string.Empty;

        public CollisionData GetCollisionData()
        {
            return collisionData;
        }

        public void SetCollisionData(CollisionData setCollisionData)
        {
            EditorOnlySetter.Set(ref collisionData, setCollisionData);
        }

        public bool GetUseOverrideSelectionShape()
        {
            return useSelectionShapeOverride;
        }

        public SelectionShapeOverride GetSelectionShapeOverride()
        {
            return selectionShapeOverride;
        }

        public bool HasInteractionDistanceOverride()
        {
            return hasInteractionDistanceOverride;
        }

        public bool HideInCombat()
        {
            return hideInCombat;
        }

        public Fix GetInteractionDistanceOverride()
        {
            return interactionDistanceOverride.ToFix();
        }

        public IReadOnlyList<PurchasableDataCurrencyCost> CurrencyCost => currencyCost;

        /// <summary>
        /// Stops at the first cost above zero, otherwise falls back to showFreeCost. Example: costs
        /// 0 then 5 return true at the second entry; an empty list returns false with showFreeCost
        /// off and true with it on.
        /// </summary>
        public bool HasCurrencyCost()
        {
            var hasCurrency = false;
            foreach (var currencycost in currencyCost)
            {
                if (currencycost.CurrencyCost > 0)
                {
                    hasCurrency = true;
                    break;
                }
            }
            return hasCurrency || showFreeCost;
        }

        public IReadOnlyList<PlayerRecordCondition> TransitionGatingPlayerRecordConditions => transitionGatingPlayerRecordConditions;

        public IReadOnlyList<PlayerRecordCondition> TransitionGatingPlayerRecordConditionsAnyPlayerCanMeet => transitionGatingPlayerRecordConditionsAnyPlayerCanMeet;

        public IReadOnlyList<PlayerRecordCondition> PlayerRecordTransitionTriggers => playerRecordTransitionTriggers;
        public IReadOnlyList<PlayerRecordVariableData> PlayerRecordsToUpdateOnTransition => playerRecordsToUpdateOnTransition;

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

        //
        // Exclusive or Shared loot table
        //

        public LootTableData GetExclusiveLootTableData()
        {
            return lootTableData;
        }

        public LootTableData GetSharedLootTableData()
        {
            return sharedLootTableData;
        }

        public StatusEffectEntryData GetStatusEffectEntryData() => statusEffectEntryData;

        public TargetInfo GetActionTargetInfo() => actionTargetInfo;

        public IReadOnlyList<ActionDataWrapper> GetActionDataWrappers() => actionDataWrappers;

        public IReadOnlyList<ActionDataWrapper> GetActionDataWrappersForRollFailure() => actionDataWrappersForRollFailure;

        public bool IsSegmentPortal => isSegmentPortal;

        public WorldGen.Stage StageToTransitionTo => stageToTransitionTo;

        //
        // Draft Info
        //

        public PassiveUpgradeDraftData PassiveUpgradeDraftData => passiveUpgradeDraftData;

        public ItemDraftData ItemDraftData => itemDraftData;

        public AbilityDraftData AbilityDraftData => abilityDraftData;

        public AbilityUpgradeDraftData AbilityUpgradeDraftData => abilityUpgradeDraftData;

        public AbilityAscensionDraftData AbilityAscensionDraftData => abilityAscensionDraftData;

        public bool SpawnLootOnPlayer => spawnLootOnPlayer;

        /// <summary>
        /// Copies the field to value before testing it, so an unassigned merchant comes back as
        /// null with false.
        /// </summary>
        public bool TryGetMerchantData(out MerchantData value)
        {
            value = merchantData;
            return value != null;
        }

        /// <summary>
        /// Same pattern as TryGetMerchantData: value is always written, and the result only reports
        /// whether it is non-null.
        /// </summary>
        public bool TryGetSeaBreachEventData(out SeaBreachEventData value)
        {
            value = seaBreachEventData;
            return value != null;
        }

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
        /// Outputs the field whether or not it is set. The assert fires only when the machine is
        /// missing and expectToFind is true, so pass false for optional lookups.
        /// </summary>
        public bool TryGetInteractionStateMachine(out InteractionStateMachine stateMachine, bool expectToFind = true)
        {
            stateMachine = interactionStateMachine;
            var found = interactionStateMachine != null;
            Log.Assert(LogGroups.Gameplay, found || !expectToFind, $"State machine not found in InteractableData {NameKey} ({Guid})");
            return found;
        }

        /// <summary>
        /// Short-circuits on a null machine, so the machine's own lookup runs only when one is
        /// assigned. On any failure the handle is overwritten with StateHandleInvalid, even if the
        /// machine wrote one, and the assert fires unless expectToFind is false.
        /// </summary>
        public bool TryGetDefaultInteractionStateHandle(out InteractionStateHandle stateHandle, bool expectToFind = true)
        {
            if (interactionStateMachine != null && interactionStateMachine.TryGetDefaultInteractionStateHandle(out stateHandle))
            {
                return true;
            }

            Log.Assert(LogGroups.Gameplay, !expectToFind, $"Default state not found in InteractableData {NameKey} ({Guid})");
            stateHandle = InteractionStateHandle.StateHandleInvalid;
            return false;
        }

        public IReadOnlyList<InteractionStateConditions> InitialInteractionStateOverrides => initialInteractionStateOverrides;

        /// <summary>
        /// expectToFind is passed on to the machine's lookup as well as to this method's own
        /// assert. On failure, transition is set to null.
        /// </summary>
        public bool TryGetInteractionStateTransition(InteractionStateTransitionHandle handle,
            out InteractionStateTransition transition, bool expectToFind = true)
        {
            if (interactionStateMachine != null && interactionStateMachine.TryGetInteractionStateTransition(handle, out transition, expectToFind))
            {
                return true;
            }

            Log.Assert(LogGroups.Gameplay, !expectToFind, $"Transition {handle} not found in InteractableData {NameKey} ({Guid})");
            transition = null;
            return false;
        }

        /// <summary>
        /// Replaces the state machine reference through EditorOnlySetter; later lookups use
        /// whatever machine it holds.
        /// </summary>
        public void SetInteractionStateMachine(InteractionStateMachine machine)
        {
            EditorOnlySetter.Set(ref interactionStateMachine, machine);
        }

        /// <summary>
        /// Fails when no item data is configured or its TryGetLoot fails. The second output of
        /// TryGetLoot is discarded, and item is null on failure.
        /// </summary>
        public bool TryGetTransitionGatingRequireItemData(out IItemable item)
        {
            if (transitionGatingRequireItemCondition.ItemData != null &&
                transitionGatingRequireItemCondition.ItemData.TryGetLoot(out item, out _))
            {
                return true;
            }

            item = null;
            return false;
        }

        /// <summary>
        /// Same shape as DebugName, but NameKey first goes through the supplied function, for
        /// example a localizer. A null function throws on Invoke.
        /// </summary>
        public string GetDebugName(System.Func<string, string> localizeNameFn)
        {
            return "InteractableData-" + name + " (" + localizeNameFn.Invoke(NameKey) + " " + Guid + ")";
        }
    }
}
