/*
 * Holds the game's global tuning values in one Unity ScriptableObject asset. Its private
 * serialized fields are set in the inspector and read at run time through getter methods and
 * expression-bodied properties. Fields stored as FixWrapper are converted to FixedPointy Fix
 * values by ToFix inside their accessors. Fields declared as Fix, ints, strings, ranges, vectors
 * and references to other data assets are returned as stored. There is no shared state beyond the
 * serialized fields and no required call order; the only logic is IsGrinderEasterEgg, a linear
 * search of a GUID list.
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
    /// <summary>
    /// CreateAssetMenu lets an instance of this asset be created from the Unity editor's Create
    /// menu under the given path. Values live in the serialized asset file, so the field
    /// initializers below only seed values an asset has not yet stored. Changing a default here
    /// does not change values already saved in an existing asset, and renaming a serialized field
    /// loses its saved value unless FormerlySerializedAs is added.
    /// </summary>
    [CreateAssetMenu(fileName = "GlobalGameData", menuName = "Artemis/GlobalGameData")]
    public sealed class GlobalGameData : ScriptableObject
    {
        // Shared Client-Server Properties

        // Player
        [Header("Shared client-server properties")]
        [SerializeField]
        private FixWrapper playerNonCombatSpeed = new FixWrapper((Fix)9);
        /// <summary>
        /// These four properties read the end-combat delay fields declared under the End Combat
        /// Sequencing header further down, which C# allows for fields declared later in the class.
        /// Each converts its FixWrapper on every access, and each field defaults to zero.
        /// </summary>
        public Fix EndCombatUIDisplayDelay => endCombatUIDisplayDelay.ToFix();
        public Fix EndCombatZoneDeletionDelay => endCombatZoneDeletionDelay.ToFix();
        public Fix EndCombatRespawnPlayerDelay => endCombatRespawnPlayerDelay.ToFix();
        public Fix EndCombatDefeatUIDelay => endCombatDefeatUIDelay.ToFix();
		
        /// <summary>
        /// Combat speed is a separate field from the non-combat speed even though both default to
        /// (Fix)9, so each is read on its own through GetPlayerCombatSpeed and
        /// GetPlayerNonCombatSpeed.
        /// </summary>
        [SerializeField]
        private FixWrapper playerCombatSpeed = new FixWrapper((Fix)9);
        /// <summary>
        /// Fix.Ratio(3, 1) is the fixed-point value 3, giving a default collect radius of 3; the
        /// health-pod radius below has the same default but is a separate field.
        /// </summary>
        [SerializeField]
        private FixWrapper playerCurrencyCollectRadius = new FixWrapper(Fix.Ratio(3, 1));
        [SerializeField]
        private FixWrapper playerHealthPodCollectRadius = new FixWrapper(Fix.Ratio(3, 1));
        /// <summary>
        /// Built from the float 5.0f rather than an integer cast or ratio, and exposed as the
        /// PlayerEnterCombatTimerDuration property rather than a Get method.
        /// </summary>
        [SerializeField]
        private FixWrapper playerEnterCombatTimerDuration = new FixWrapper(5.0f);
        /// <summary>
        /// GetPlayerPurchasableStatusEffects returns this same list instance typed as
        /// IReadOnlyList, not a copy.
        /// </summary>
        [SerializeField]
        private List<PurchasableStatusEffectEntryData> playerPurchasableStatusEffects = new List<PurchasableStatusEffectEntryData>();
        /// <summary>
        /// Returned by reference through GetEquipmentTypeToReservedAbilitySlotIndexMap, so every
        /// caller shares this one object.
        /// </summary>
        [SerializeField] 
        private EquipmentTypeToReservedAbilitySlotIndexMapData equipmentTypeToReservedAbilitySlotIndexMap = new EquipmentTypeToReservedAbilitySlotIndexMapData();

        // Enemies
        [SerializeField]
        private FixWrapper enemyFormationFrontPlane = new FixWrapper(0f);
        /// <summary>
        /// The formation planes are four offsets, by default front 0, rear -0.5, left flank -0.25
        /// and right flank 0.25. That puts the rear 0.5 below the front and the flanks symmetric
        /// about zero, each 0.25 from it. Each has its own converting getter, and nothing here
        /// checks that the values stay in that order.
        /// </summary>
        [SerializeField]
        private FixWrapper enemyFormationRearPlane = new FixWrapper(-0.5f);
        [SerializeField]
        private FixWrapper enemyFormationLeftFlankPlane = new FixWrapper(-0.25f);
        [SerializeField]
        private FixWrapper enemyFormationRightFlankPlane = new FixWrapper(0.25f);
        /// <summary>
        /// Patrol interval bounds, 1.5 and 3.0 by default, are stored and returned separately.
        /// Nothing here enforces min ≤ max, so editing one without the other can invert the pair.
        /// </summary>
        [SerializeField]
        private FixWrapper enemyPatrolMinTimeBetween = new FixWrapper(1.5f);
        [SerializeField]
        private FixWrapper enemyPatrolMaxTimeBetween = new FixWrapper(3.0f);
        /// <summary>
        /// Reinforcement edge distance bounds default to 1.0 and 4.0 and have the same unenforced
        /// min/max pairing as the patrol interval.
        /// </summary>
        [SerializeField]
        private FixWrapper enemyReinforcementMinDistFromEdge = new FixWrapper(1.0f);
        [SerializeField]
        private FixWrapper enemyReinforcementMaxDistFromEdge = new FixWrapper(4.0f);
        /// <summary>
        /// Stored as a fraction despite the Percent in its name. The default 0.8 means 80 percent,
        /// so against a previous wave of 10 enemies the tooltip's threshold is met at 10 × 0.8 = 8
        /// kills.
        /// </summary>
        [Tooltip("An enemy wave will spawn when this percent of the previous wave has been killed. Value is 0-1.")]
        [SerializeField]
        private FixWrapper enemySpawnWaveWhenPrevWavePercent = new FixWrapper(0.8f);

        // Interaction
        [SerializeField]
        private FixWrapper interactionDistance = new FixWrapper(2.0f);
        /// <summary>
        /// With the defaults, interaction distance is 2.0 and this inset is 0.15, so a click-move
        /// aims to stop 2.0 − 0.15 = 1.85 from the entity, inside the interaction distance.
        /// </summary>
        [Tooltip("When the player clicks an entity to move to it, how far inside the Interaction Distance should it go.")]
        [SerializeField]
        private FixWrapper clickMoveDistInsideInteractionDistance = new FixWrapper(0.15f);
        /// <summary>
        /// Declared as Fix directly rather than FixWrapper and built with the Fix float
        /// constructor, so GetPickupActivationDistance returns it without conversion. The loot
        /// activation distance below follows the same pattern and default of 2.
        /// </summary>
        [SerializeField]
        private Fix pickupActivationDistance = new Fix(2.0f);
        [SerializeField]
        private Fix lootActivationDistance = new Fix(2.0f);

        /// <summary>
        /// Default loot collision is a body-type circle of radius 0.35 and height 0.8, set through
        /// named arguments. GetDefaultLootCollisionData returns this stored value.
        /// </summary>
        [SerializeField]
        private CollisionData defaultLootCollisionData = new CollisionData(CollisionType.kBody, CollisionShape.kCircle, radius: 0.35f, height: 0.8f);

        /// <summary>
        /// Defaults to Range(Fix.Zero, Fix.One), a span of 0 to 1, and is returned as stored by
        /// GetRewardSpawningRadiusMinMax.
        /// </summary>
        [Tooltip("This determines how far away interactables spawn from the combat center")]
        [SerializeField]
        private Range rewardSpawningRadiusMinMax = new Range(Fix.Zero, Fix.One);

        /// <summary>
        /// Starts empty. The EndCombatRewardsSpawnLocations property hands out this mutable List
        /// itself, so anything a caller adds or removes changes this asset's list for every later
        /// reader.
        /// </summary>
        [SerializeField]
        [Tooltip("Arc-distance coordinates for rewards")]
        private List<FixVec2> endCombatRewardsSpawnLocations = new List<FixVec2>();
        
        /// <summary>
        /// Same arc-distance form as the reward list but for interactables, and exposed the same
        /// way as a mutable List.
        /// </summary>
        [Tooltip("Arc-distance coordinates for rewards")]
        [SerializeField]
        private List<FixVec2> endCombatInteractableSpawnLocations = new List<FixVec2>();
        
        /// <summary>
        /// Chest loot radius bounds, 0 to 1 by default, returned as the stored Range by
        /// GetLootSpawningRadiusMinMax.
        /// </summary>
        [SerializeField]
        [Tooltip("This determines how far away loot items spawn from a loot chest")]
        private Range lootSpawningRadiusMinMax = new Range(Fix.Zero, Fix.One);

        [SerializeField]
        [Tooltip("This determines the radial arc within which loot will spawn from an interactable")]
        private Range interactableLootSpawningArcMinMax = new Range(Fix.Zero, Fix.One);
        
        /// <summary>
        /// Initialized from the FixWrapper.Quarter static; GetLootSpawningCollisionRadius converts
        /// it with ToFix on each call.
        /// </summary>
        [SerializeField]
        [Tooltip("This determines how far away loot items will spawn from each other when spawned from a loot chest")]
        private FixWrapper lootSpawningCollisionRadius = FixWrapper.Quarter;

        /// <summary>
        /// Plain int, default 2, returned unchanged by GetTalentPointsSpendPerRow; no range check
        /// is applied here.
        /// </summary>
        [SerializeField]
        [Tooltip("The number of talent points that must be spent to unlock each additional row")]
        private int talentPointsSpendPerRow = 2;

        /// <summary>
        /// Has no initializer, so it is null until linked in the asset; exposed through the
        /// EnemyBalanceData property.
        /// </summary>
        [SerializeField] 
        private EnemyBalanceData enemyBalanceData;
        /// <summary>
        /// Has no initializer, so it is 0 unless set in the asset; returned by
        /// GetLayerSuffixesStartBeingAdded.
        /// </summary>
        [SerializeField] 
        private int layerSuffixesStartBeingAdded;

        /// <summary>
        /// Fields tagged AssertNotNull here have no initializer, so each stays null until a
        /// reference is assigned in the asset.
        /// </summary>
        [AssertNotNull]
        [SerializeField]
        private PartySpawnPositionsData partySpawnPositionsData;
        /// <summary>
        /// GetFirstStageCompletionRecordUpdates returns this list typed as List, so callers get
        /// write access to the asset's own list.
        /// </summary>
        [SerializeField]
        private List<PlayerRecordVariableData> firstStageCompletionRecordUpdates = new List<PlayerRecordVariableData>();

        /// <summary>
        /// Also returned as a writable List, by GetClassesAvailableOnFirstRun; it is separate from
        /// allCharacterClassData and defaultCharacterClass further down.
        /// </summary>
        [SerializeField]
        private List<CharacterClassData> classesAvailableOnFirstRun = new List<CharacterClassData>();

        /// <summary>
        /// Standard, ranked and daily challenge runs each get their own field of the same type and
        /// their own getter. Nothing in this class picks among them; the caller chooses by mode.
        /// </summary>
        [AssertNotNull]
        [SerializeField]
        private RunConfigurationData standardRunConfigurationData;

        [AssertNotNull]
        [SerializeField]
        private RunConfigurationData rankedRunConfigurationData;

        [AssertNotNull]
        [SerializeField]
        private RunConfigurationData dailyChallengeRunConfigurationData;

        [AssertNotNull]
        [SerializeField]
        private FinalVillainConfigurationData finalVillainConfigurationData;

        [AssertNotNull]
        [SerializeField]
        private DailyChallengeScoringData dailyChallengeScoringData;

        [AssertNotNull]
        [SerializeField]
        private DailyChallengeGenerationData dailyChallengeGenerationData;

        /// <summary>
        /// Stage comes from the WorldGen namespace imported at the top; returned by
        /// GetWorldGenFirstRunStage.
        /// </summary>
        [AssertNotNull]
        [SerializeField]
        private Stage worldGenFirstRunStage;

        /// <summary>
        /// This private serialized Range is named with a capital letter but behaves like the others
        /// and is returned by GetObjectivePortalRadiusMinMax. Renaming it changes its serialized
        /// key, so saved values would be lost without FormerlySerializedAs.
        /// </summary>
        [SerializeField]
        private Range ObjectivePortalRadiusMinMax = new Range(Fix.Zero, Fix.One);
        
        [AssertNotNull]
        [SerializeField]
        private GlobalPlayerRecordUpdateListData filteredPlayerRecordUpdates;

        [AssertNotNull]
        [SerializeField]
        private PlayerRecordPatchData playerRecordPatchData;

        [AssertNotNull]
        [SerializeField]
        private NarrativeStageTransportData narrativeStageTransportData;

        /// <summary>
        /// The player's unit definition, returned by GetPlayerUnitData; the respawn orb has its own
        /// UnitData further down.
        /// </summary>
        [AssertNotNull]
        [SerializeField]
        private UnitData playerUnitData;

        /// <summary>
        /// Two separate ActionData references: one read through GetFinishStatusEffectActionData,
        /// the other through GetEnemyEndTurnFinishStatusEffectActionData for the enemy end-turn
        /// case. The two can therefore point at different actions.
        /// </summary>
        [AssertNotNull]
        [SerializeField]
        private ActionData finishStatusEffectActionData;

        [AssertNotNull]
        [SerializeField]
        private ActionData enemyEndTurnFinishStatusEffectActionData;

        /// <summary>
        /// Each interactable reference here (hub portal, upgrade draft, party join portal, the two
        /// map tables and the combat start vote) has a one-line getter that returns the linked
        /// asset.
        /// </summary>
        [AssertNotNull]
        [SerializeField]
        private InteractableData objectiveHubPortal;
        [AssertNotNull]
        [SerializeField]
        private InteractableData abilityUpgradeDraft;

        [AssertNotNull]
        [SerializeField] 
        private ItemDraftCostData itemDraftCostData = default;

        [AssertNotNull]
        [SerializeField]
        private InteractableData partyJoinRunPortal;
        [AssertNotNull]
        [SerializeField]
        private InteractableData mapTable;
        /// <summary>
        /// A separate interactable from mapTable, read through GetRankedMapTable.
        /// </summary>
        [AssertNotNull]
        [SerializeField]
        private InteractableData rankedMapTable;
        [AssertNotNull]
        [SerializeField]
        private InteractableData combatStartVote;
        /// <summary>
        /// Returned by GetChunkProgressBlocker.
        /// </summary>
        [AssertNotNull]
        [SerializeField]
        private DecorationData chunkProgressBlocker;
        [AssertNotNull]
        [SerializeField]
        private UnitData respawnOrbUnitData;

        /// <summary>
        /// Distance per movement point, default Fix.Ratio(3, 1) = 3. With this default, spending 2
        /// points covers 2 × 3 = 6 units.
        /// </summary>
        [SerializeField]
        [Tooltip("The distance in units (meters) to move per movement point spent")]
        private FixWrapper distancePlayerUnitsPerMovementPoint = new FixWrapper(Fix.Ratio(3, 1));
        /// <summary>
        /// Enemy counterpart of the player value, tuned separately, with the same default of 3 per
        /// point.
        /// </summary>
        [SerializeField]
        [Tooltip("The distance in units (meters) to move per movement point spent")]
        private FixWrapper distanceEnemyUnitsPerMovementPoint = new FixWrapper(Fix.Ratio(3, 1));
        /// <summary>
        /// Fix.Ratio(1, 3) is one third, so by default a move of up to about 0.333 units is covered
        /// by the grace distance described in the tooltip.
        /// </summary>
        [SerializeField]
        [Tooltip("The distance that can be moved without spending mana")]
        private FixWrapper distancePlayerGrace = new FixWrapper(Fix.Ratio(1, 3));

        /// <summary>
        /// Created in the initializer and returned by GetLifePointsData as that same instance.
        /// </summary>
        [SerializeField]
        private LifePointsData lifePointsData = new LifePointsData();

        [SerializeField]
        private LootGenData lootGenData = new LootGenData();

        /// <summary>
        /// Tagged Localize(true). The value is passed out unchanged by
        /// GetCurrencyRequiredDescriptionFormatKey, and no lookup or formatting happens in this
        /// class; the status-effect format below works the same way.
        /// </summary>
        [SerializeField]
        [Localize(true)]
        private string currencyRequiredDescriptionFormat = "Msg_Unaffordable";
        [SerializeField]
        [Localize(true)]
        private string statusEffectRequiredDescriptionFormat = "Msg_StatusEffectRequired";

        /// <summary>
        /// Created in the initializer and handed out by reference from GetItemValueBalanceData.
        /// </summary>
        [SerializeField]
        private ItemValueBalanceData itemValueBalanceData = new ItemValueBalanceData();

        [AssertNotNull]
        [SerializeField]
        private KnownStatusEffectsData knownStatusEffectsData;
        [AssertNotNull]
        [SerializeField]
        private AbilityData killLocalPlayerAbilityData;
        
        /// <summary>
        /// Two RarityTicketListData references, one for ability draft upgrades and one for status
        /// effect draft upgrades, each with its own getter.
        /// </summary>
        [AssertNotNull]
        [SerializeField]
        private RarityTicketListData abilityDraftUpgradeChanceData;
        [AssertNotNull]
        [SerializeField]
        private RarityTicketListData statusEffectDraftUpgradeChanceData;

        [AssertNotNull]
        [SerializeField]
        private StatusDamageBonusesData globalStatusDamageBonusesData = default;

        /// <summary>
        /// Marked AssertNotNull but also initialized to an empty list, so it starts non-null and
        /// may still be empty. GetDamageTypeActionTags returns it as IReadOnlyList.
        /// </summary>
        [AssertNotNull]
        [SerializeField]
        private List<ActionTagData> damageTypeActionTags = new List<ActionTagData>();

        [AssertNotNull]
        [SerializeField]
        private PlayerLevelBalanceData playerLevelBalanceData;

        [AssertNotNull]
        [SerializeField]
        private BoostedXpBalanceData boostedXpBalanceData;

        [AssertNotNull]
        [SerializeField]
        private CosmeticVaultData cosmeticVaultData;

        /// <summary>
        /// Defaults to Fix.Zero, so an asset that never sets it makes GetDailyChallengeXpMultiplier
        /// return zero.
        /// </summary>
        [SerializeField]
        private Fix dailyChallengeXpMultiplier = Fix.Zero;

        /// <summary>
        /// Explicitly null by default and not tagged AssertNotNull, so GetHealthOrbData can hand a
        /// null to callers.
        /// </summary>
        [SerializeField]
        private HealthOrbData healthOrbData = null;

        /// <summary>
        /// Created in the initializer and returned by GetAbilityGlobalUnlockData as that same
        /// instance.
        /// </summary>
        [SerializeField]
        private AbilityGlobalUnlockData abilityGlobalUnlockData = new AbilityGlobalUnlockData();
        [SerializeField]
        private NpcDialogueDataListData npcListData;
        /// <summary>
        /// These two accessors sit among the fields rather than with the other getters. The first
        /// returns damageTypeActionTags as the same list instance typed IReadOnlyList.
        /// </summary>
        public IReadOnlyList<ActionTagData> GetDamageTypeActionTags() => damageTypeActionTags;
        public NpcDialogueDataListData GetNpcListData() => npcListData;
        
        [SerializeField]
        private PlayerRecordManifestData playerRecordManifestData;
        /// <summary>
        /// Single starting quest reference, returned by GetInitialQuest; it has no initializer and
        /// is null until linked.
        /// </summary>
        [SerializeField]
        private QuestData initialQuest;
        /// <summary>
        /// Quest set containers and superlative sets are each returned below as IReadOnlyList over
        /// the stored list, with no copy made.
        /// </summary>
        [SerializeField]
        private List<QuestSetContainerData> activeQuestSetContainers = new List<QuestSetContainerData>();
        [SerializeField]
        private List<SuperlativeSetData> activeSuperlativeSetDatas = new List<SuperlativeSetData>();
        /// <summary>
        /// Three daily quests per day by default, plus two multiplayer ones per day in a separate
        /// field further down. Both are ints returned unchanged.
        /// </summary>
        [SerializeField]
        private int numDailyQuestsPerDay = 3;
        [SerializeField]
        private QuestSetData dailyQuestSetData;
        [SerializeField]
        private QuestSetData achievementQuestSetData;
        [SerializeField]
        private int numMultiplayerDailyQuestsPerDay = 2;
        /// <summary>
        /// Daily refresh time of day, named as UTC. Nothing in this class converts time zones;
        /// GetDailyQuestRefreshTimeUtc returns the stored ClockTime.
        /// </summary>
        [SerializeField]
        private ClockTime dailyQuestRefreshTimeUtc = new ClockTime();
        [SerializeField]
        private PlayerRecordVariableData taskQuestUnlockRecord;
        /// <summary>
        /// FormerlySerializedAs makes Unity load data saved under the key questsUnlockCondition
        /// into this field. Without it, assets holding only that key would come up with this
        /// condition unset.
        /// </summary>
        [FormerlySerializedAs("questsUnlockCondition")]
        [SerializeField]
        private PlayerRecordCondition logbookUnlockCondition;
        [SerializeField]
        private PlayerRecordCondition prologueCompleteCondition;
        /// <summary>
        /// Season reference returned by GetCurrentSeasonData.
        /// </summary>
        [SerializeField]
        [AssertNotNull]
        private SeasonData currentSeasonData;

        public IReadOnlyList<QuestSetContainerData> GetActiveQuestSetContainers() => activeQuestSetContainers;
        public IReadOnlyList<SuperlativeSetData> GetActiveSuperlativeSetDatas() => activeSuperlativeSetDatas;

        /// <summary>
        /// Default of 4, returned unchanged by GetMaxTrackedQuests.
        /// </summary>
        [SerializeField]
        private int maxTrackedQuests = 4;
        [AssertNotNull]
        [SerializeField]
        private VillainKillRankListData villainKillRankListData;
        /// <summary>
        /// Returned by GetItemUnlockRewardListData, whose name drops the season prefix.
        /// </summary>
        [AssertNotNull]
        [SerializeField]
        private SeasonItemUnlockRewardListData seasonItemUnlockRewardListData;

        [SerializeField]
        private StatTagData statTagData;

        /// <summary>
        /// Innate body armor and weapon loot lists, each with its own getter.
        /// </summary>
        [SerializeField]
        private LootListData innateBodyArmorListData;
        [SerializeField]
        private LootListData innateWeaponListData;

        /// <summary>
        /// Default equipment is held as direct asset references and returned as IReadOnlyList over
        /// this list.
        /// </summary>
        [SerializeField]
        private List<EquipmentData> defaultEquipment = new List<EquipmentData>();

        [SerializeField]
        private List<CosmeticData> defaultCosmetics = new List<CosmeticData>();

        /// <summary>
        /// Trinket defaults are string identifiers tagged ScriptableObjectToGuidList with
        /// TrinketData, not direct references like defaultEquipment. GetDefaultTrinketDataIds
        /// returns the strings without resolving them.
        /// </summary>
        [SerializeField]
        [ScriptableObjectToGuidList("Default Trinkets", typeof(TrinketData))]
        private List<string> defaultTrinketDataIds = new List<string>();

        /// <summary>
        /// Three default emote identifiers, each a string tagged ScriptableObjectToGuid for
        /// CosmeticData. Their getters return the stored string, typed as System.String.
        /// </summary>
        [SerializeField]
        [ScriptableObjectToGuid(typeof(CosmeticData))]
        private string defaultVictoryEmote = "";
        [SerializeField]
        [ScriptableObjectToGuid(typeof(CosmeticData))]
        private string defaultDefeatEmote = "";
        [SerializeField]
        [ScriptableObjectToGuid(typeof(CosmeticData))]
        private string defaultEndTurnEmote = "";

        [SerializeField]
        private ChallengeRatingStageDifficultyMap challengeRatingStageDifficultyMap;
        /// <summary>
        /// Has no initializer, so it is 0 unless set; exposed as the MaxChallengeRating property.
        /// </summary>
        [SerializeField]
        private int maxChallengeRating;
        
        /// <summary>
        /// Default 5, returned by GetStageDifficultyMutatorTolerance.
        /// </summary>
        [SerializeField]
        private int stageDifficultyMutatorTolerance = 5;
        /// <summary>
        /// Per-point rates for mutator difficulty: magic find 0.5, gold 0.1 and XP 0.1 by default.
        /// The getters return only the per-point rate, so scaling by a point count is up to the
        /// caller; for example, 4 points at the gold rate would be 4 × 0.1 = 0.4.
        /// </summary>
        [SerializeField]
        private FixWrapper magicFindPerMutatorDifficultyPoint = new FixWrapper(0.5f);
        [SerializeField]
        private FixWrapper goldMultiplierPerMutatorDifficultyPoint = new FixWrapper(0.1f);
        [SerializeField]
        private FixWrapper xpMultiplierPerMutatorDifficultyPoint = new FixWrapper(0.1f);
        /// <summary>
        /// Int multiplier, default 2. Per the tooltip it applies to RespawnHpPercent, so a respawn
        /// percent of 25 would become 50.
        /// </summary>
        [SerializeField]
        [Tooltip("The multiplier of RespawnHpPercent when friend activates respawn orb")]
        private int respawnHpPercentMultiplier = 2;

        [AssertNotNull]
        [SerializeField]
        private CharacterClassData defaultCharacterClass = default;

        /// <summary>
        /// Body and both hair tints default to FixColor3.Black and are returned as stored by their
        /// getters.
        /// </summary>
        [SerializeField]
        private FixColor3 defaultCharacterBodyTint = FixColor3.Black;

        [SerializeField]
        private FixColor3 defaultCharacterPrimaryHairTint = FixColor3.Black;

        [SerializeField]
        private FixColor3 defaultCharacterSecondaryHairTint = FixColor3.Black;

        /// <summary>
        /// The full face decal set. defaultCharacterFaceDecals below is a separate list, and
        /// nothing here checks that the defaults belong to this set.
        /// </summary>
        [SerializeField]
        private List<CharacterFaceDecalData> allCharacterFaceDecals = new List<CharacterFaceDecalData>();

        [SerializeField]
        private List<CharacterFaceDecalData> defaultCharacterFaceDecals = new List<CharacterFaceDecalData>();

        /// <summary>
        /// Face decal bounds come in min/max pairs: scale 0.75 to 1.5, standard extents (0, 0.35)
        /// to (1.0, 0.5), eye separation 0.25 to 0.45, and eye Y 0.35 to 0.5. Each bound has its
        /// own getter, and the pairs are not validated against each other.
        /// </summary>
        [SerializeField]
        private Fix minCharacterFaceDecalScale = new Fix(0.75f);

        [SerializeField]
        private Fix maxCharacterFaceDecalScale = new Fix(1.5f);

        /// <summary>
        /// Built componentwise from float literals through the ToFix extension.
        /// </summary>
        [SerializeField]
        private FixVec2 minCharacterStandardFaceDecalExtents = new FixVec2(0.0f.ToFix(), 0.35f.ToFix());

        [SerializeField]
        private FixVec2 maxCharacterStandardFaceDecalExtents = new FixVec2(1.0f.ToFix(), 0.5f.ToFix());

        [SerializeField]
        private Fix minCharacterEyesDecalSeparation = new Fix(0.25f);

        [SerializeField]
        private Fix maxCharacterEyesDecalSeparation = new Fix(0.45f);

        [SerializeField]
        private Fix minCharacterEyesDecalY = new Fix(0.35f);

        [SerializeField]
        private Fix maxCharacterEyesDecalY = new Fix(0.5f);

        /// <summary>
        /// Client-only values live in a separate ClientOnlyPropertiesData asset, returned by
        /// GetClientOnlyPropertiesData at the end of the class.
        /// </summary>
        [Header("Client-only properties")]
        [SerializeField]
        [AssertNotNull]
        private ClientOnlyPropertiesData clientOnlyPropertiesData;

        // Ranked Mode
        [AssertNotNull]
        [SerializeField]
        private DifficultyData rankedDifficultyData;
        /// <summary>
        /// Ranked difficulty cap of 2200 and season-transition clamp of 1300, both plain ints
        /// exposed as properties. The clamp is below the cap by default, but nothing here enforces
        /// that.
        /// </summary>
        [SerializeField]
        [Tooltip("Max ranked difficulty level")]
        private int maxRankedDifficultyLevel = 2200;
        [SerializeField]
        [Tooltip("During a season transition, the level ranked difficulty is clamped to.")]
        private int seasonTransitionRankDifficultyLevelClamp = 1300;
        /// <summary>
        /// A plain string not tagged Localize, returned by NearDeathStateName exactly as stored.
        /// </summary>
        [SerializeField]
        [Tooltip("Name of 'Near Death' State")]
        private string nearDeathStateName = "NearDeath";

        [AssertNotNull]
        [SerializeField]
        private PlayerRecordWhitelistData playerRecordWhitelistData;

        /// <summary>
        /// Status effect identifier string tagged for StatusEffectData, returned by
        /// BossPhaseStatusEffectId.
        /// </summary>
        [ScriptableObjectToGuid(typeof(StatusEffectData))]
        [SerializeField]
        private string bossPhaseStatusEffectId = "";

        /// <summary>
        /// Message key tagged Localize(true), exposed unchanged as RecenterPlayerNotifTextKey; the
        /// not-in-range key below is exposed the same way.
        /// </summary>
        [SerializeField]
        [Tooltip("Text of Recenter Player Notification State")]
        [Localize(true)]
        private string recenterPlayerNotifText = "Msg_RecenterPlayerNotif";
        [SerializeField]
        [Localize(true)]
        [Tooltip("Text of not in range notification")]
        private string notInRangeNotifText = "Msg_NotInRangeNotif";
        /// <summary>
        /// Both ranked delta values are whole-number percentages, 80 and 30 by default. The gain
        /// field is exposed as RankedDeltaGainFlatMultiplier, and that property returns the raw 30,
        /// not 0.3.
        /// </summary>
        [SerializeField]
        [Tooltip("Compounding Multiplier percent for ranked level difference penalty")]
        private int rankedDeltaReductionCompoundingMultiplier = 80;
        [Tooltip("Flat Multiplier percent for ranked level difference bonus")]
        [SerializeField]
        private int rankedDeltaGainFlatPercent = 30;

        /// <summary>
        /// Default 1024, exposed as MaxActionStackSize.
        /// </summary>
        [SerializeField]
        [Tooltip("Failsafe max size of the queued actions before an error is thrown (recursive cap). ")]
        private int maxActionStackSize = 1024;
        /// <summary>
        /// Default of 3 turns, exposed as WaveTurnThreshold.
        /// </summary>
        [Tooltip("Number of turns before a new wave is forced even if enemies are still alive")]
        [SerializeField]
        private int waveTurnThreshold = 3;
        /// <summary>
        /// Exposed unchanged as RequiresTargetNotifKey.
        /// </summary>
        [Tooltip("Text of Requires Target notif")]
        [Localize(true)]
        [SerializeField]
        private string requiresTargetNotif = "Msg_RequiresTarget";

        /// <summary>
        /// SerializeField and Tooltip both apply to this field despite the blank line between them.
        /// Stored as Fix with default (Fix)10 and exposed through a property named
        /// GetGlobalBlightAvoidance.
        /// </summary>
        [SerializeField]

        [Tooltip("Global Enemy bligth avoidance movement weight")]
        private Fix globalBlightAvoidance = (Fix)10;


        [AssertNotNull]
        [SerializeField]
        private SetBonusListData setBonuses;

        /// <summary>
        /// Status effect identifier string tagged for StatusEffectData, returned by
        /// DynamicStatStatusEffectGuid.
        /// </summary>
        [ScriptableObjectToGuid(typeof(StatusEffectData))]
        [SerializeField]
        private string dynamicStatStatusEffectGuid = "";

        /// <summary>
        /// Both buffer radii default to 0.5 and are stored as Fix. Per its tooltip, the spawn
        /// buffer is added to a unit's own collision radius, so a unit of radius 0.35 would be
        /// spaced with 0.35 + 0.5 = 0.85.
        /// </summary>
        [Tooltip("Buffer radius used when moving units for pushOrPullActionNode")]
        [SerializeField]
        private Fix pushOrPullActionNodeBufferRadius = new Fix(0.5f);

        [Tooltip("Buffer radius used when spawning units, this is in addition to their collision radius")]
        [SerializeField]
        private Fix spawnUnitBufferRadius = new Fix(0.5f);

        /// <summary>
        /// Full class list, separate from classesAvailableOnFirstRun and defaultCharacterClass;
        /// exposed as IReadOnlyList over the stored list.
        /// </summary>
        [SerializeField]
        private List<CharacterClassData> allCharacterClassData = new List<CharacterClassData>();

        [SerializeField]
        private List<CosmeticSetData> allCosmeticSets = new List<CosmeticSetData>();

        /// <summary>
        /// Defaults to 0, so a new asset has a reticle speed of zero until it is set.
        /// </summary>
        [SerializeField] 
        private FixWrapper gamepadVirtualReticleSpeed = new FixWrapper((Fix)0);

        /// <summary>
        /// Tagged for PickupData; it is read through a property named SpawnOrbPickupDataGuid, which
        /// differs from this field's name.
        /// </summary>
        [Header("Turn Pickup Data")]
        [SerializeField]
        [ScriptableObjectToGuid(typeof(PickupData))]
        private string manaOrbPickupData = "";

        /// <summary>
        /// Pickup ranges are FixVec2 pairs, by default (0, 0) for spawning, (3, 6) for searching
        /// around the player and (2, 5) around the combat center. Each is returned as stored.
        /// </summary>
        [SerializeField]
        private FixVec2 pickupSpawnRange = new FixVec2((Fix)0, (Fix)0);
        [SerializeField]
        private FixVec2 pickupSearchRangePlayer = new FixVec2((Fix)3, (Fix)6);
        [SerializeField]
        private FixVec2 pickupSearchRangeCombatCenter = new FixVec2((Fix)2, (Fix)5);

        /// <summary>
        /// Several attributes share one line here. These four delays are the fields behind the
        /// EndCombat…Delay properties near the top of the class.
        /// </summary>
        [Header("End Combat Sequencing")] [SerializeField] [Tooltip("End Combat Sequencing Delays")]
        private FixWrapper endCombatUIDisplayDelay = new FixWrapper((Fix)0);
        [Tooltip("End Combat Sequencing Delays")] [SerializeField] 
        private FixWrapper endCombatRespawnPlayerDelay = new FixWrapper((Fix)0);
        [SerializeField] [Tooltip("End Combat Sequencing Delays")]
        private FixWrapper endCombatZoneDeletionDelay = new FixWrapper((Fix)0);
        [SerializeField] [Tooltip("End Combat Sequencing Delays")]
        private FixWrapper endCombatDefeatUIDelay = new FixWrapper((Fix)0);
        /// <summary>
        /// Created in the initializer and returned by DefaultAiMovementBehavior as that same
        /// instance.
        /// </summary>
        [SerializeField] 
        private AIMovementBehavior defaultAIMovementBehavior = new AIMovementBehavior();

        /// <summary>
        /// Converts the stored FixWrapper to Fix on each call; this class keeps no cached Fix copy.
        /// </summary>
        public Fix GetPlayerNonCombatSpeed()
        {
            return playerNonCombatSpeed.ToFix();
        }

        public Fix GetPlayerCombatSpeed()
        {
            return playerCombatSpeed.ToFix();
        }

        /// <summary>
        /// One-line accessors; the two radius getters and the timer property convert with ToFix,
        /// and the last two return the stored objects.
        /// </summary>
        public Fix GetPlayerCurrencyCollectRadius() => playerCurrencyCollectRadius.ToFix();
        public Fix GetPlayerHealthPodCollectRadius() => playerHealthPodCollectRadius.ToFix();
        public Fix PlayerEnterCombatTimerDuration => playerEnterCombatTimerDuration.ToFix();
        /// <summary>
        /// No copy is made, so a caller that casts the result back to List could still change the
        /// asset's list.
        /// </summary>
        public IReadOnlyList<PurchasableStatusEffectEntryData> GetPlayerPurchasableStatusEffects() => playerPurchasableStatusEffects;
        public EquipmentTypeToReservedAbilitySlotIndexMapData GetEquipmentTypeToReservedAbilitySlotIndexMap() => equipmentTypeToReservedAbilitySlotIndexMap;

        public EnemyBalanceData EnemyBalanceData => enemyBalanceData;

        /// <summary>
        /// Returns the raw int, 0 when never set.
        /// </summary>
        public int GetLayerSuffixesStartBeingAdded()
        {
            return layerSuffixesStartBeingAdded;
        }

        public PartySpawnPositionsData PartySpawnPositionsData => partySpawnPositionsData;

        /// <summary>
        /// Each of the four formation-plane getters converts its own field with ToFix and applies
        /// no ordering or clamping.
        /// </summary>
        public Fix GetEnemyFormationFrontPlane()
        {
            return enemyFormationFrontPlane.ToFix();
        }

        public Fix GetEnemyFormationRearPlane()
        {
            return enemyFormationRearPlane.ToFix();
        }

        public Fix GetEnemyFormationLeftFlankPlane()
        {
            return enemyFormationLeftFlankPlane.ToFix();
        }

        public Fix GetEnemyFormationRightFlankPlane()
        {
            return enemyFormationRightFlankPlane.ToFix();
        }

        /// <summary>
        /// Min and max patrol times are read separately, so a caller picking a value between them
        /// gets whatever order the asset holds.
        /// </summary>
        public Fix GetEnemyPatrolMinTimeBetween()
        {
            return enemyPatrolMinTimeBetween.ToFix();
        }

        public Fix GetEnemyPatrolMaxTimeBetween()
        {
            return enemyPatrolMaxTimeBetween.ToFix();
        }

        public Fix GetEnemyReinforcementMinDistFromEdge()
        {
            return enemyReinforcementMinDistFromEdge.ToFix();
        }

        public Fix GetEnemyReinforcementMaxDistFromEdge()
        {
            return enemyReinforcementMaxDistFromEdge.ToFix();
        }

        /// <summary>
        /// Returns the fraction as a Fix with no clamping, so a value outside 0 to 1 set in the
        /// asset comes through unchanged.
        /// </summary>
        public Fix GetEnemySpawnWaveWhenPrevWavePercent()
        {
            return enemySpawnWaveWhenPrevWavePercent.ToFix();
        }

        public Fix GetInteractionDistance()
        {
            return interactionDistance.ToFix();
        }

        public Fix GetClickMoveDistInsideInteractionDistance()
        {
            return clickMoveDistInsideInteractionDistance.ToFix();
        }

        public Fix GetPickupActivationDistance() => pickupActivationDistance;

        public Fix GetLootActivationDistance() => lootActivationDistance;

        public CollisionData GetDefaultLootCollisionData() => defaultLootCollisionData;

        /// <summary>
        /// Range is returned as stored, with no check that its minimum is below its maximum.
        /// </summary>
        public Range GetRewardSpawningRadiusMinMax()
        {
            return rewardSpawningRadiusMinMax;
        }

        /// <summary>
        /// These two return List rather than IReadOnlyList, so callers get a writable handle on the
        /// asset's own data.
        /// </summary>
        public List<FixVec2> EndCombatRewardsSpawnLocations => endCombatRewardsSpawnLocations;
        public List<FixVec2> EndCombatInteractableSpawnLocations => endCombatInteractableSpawnLocations;
        
        public Range GetLootSpawningRadiusMinMax()
        {
            return lootSpawningRadiusMinMax;
        }

        public Range GetInteractableLootSpawningArcMinMax()
        {
            return interactableLootSpawningArcMinMax;
        }

        /// <summary>
        /// Converts lootSpawningCollisionRadius, which defaults to FixWrapper.Quarter.
        /// </summary>
        public Fix GetLootSpawningCollisionRadius()
        {
            return lootSpawningCollisionRadius.ToFix();
        }

        public int GetTalentPointsSpendPerRow()
        {
            return talentPointsSpendPerRow;
        }

        /// <summary>
        /// Run configuration getters: standard and daily challenge use block bodies, ranked an
        /// expression body; all three simply return the linked asset.
        /// </summary>
        public RunConfigurationData GetStandardRunConfigurationData()
        {
            return standardRunConfigurationData;
        }

        public RunConfigurationData GetRankedRunConfigurationData() => rankedRunConfigurationData;

        public RunConfigurationData GetDailyChallengeRunConfigurationData()
        {
            return dailyChallengeRunConfigurationData;
        }

        public FinalVillainConfigurationData GetFinalVillainConfigurationData()
        {
            return finalVillainConfigurationData;
        }

        public DailyChallengeScoringData GetDailyChallengeScoringData()
        {
            return dailyChallengeScoringData;
        }

        public DailyChallengeGenerationData GetDailyChallengeGenerationData()
        {
            return dailyChallengeGenerationData;
        }

        public Stage GetWorldGenFirstRunStage()
        {
            return worldGenFirstRunStage;
        }

        /// <summary>
        /// Returns a writable List, unlike the IReadOnlyList getters elsewhere in the class.
        /// </summary>
        public List<PlayerRecordVariableData> GetFirstStageCompletionRecordUpdates()
        {
            return firstStageCompletionRecordUpdates;
        }

        public GlobalPlayerRecordUpdateListData GetFilteredPlayerRecordUpdates()
        {
            return filteredPlayerRecordUpdates;
        }

        public PlayerRecordPatchData GetPlayerRecordPatchData()
        {
            return playerRecordPatchData;
        }

        public NarrativeStageTransportData GetNarrativeStageTransportData()
        {
            return narrativeStageTransportData;
        }

        /// <summary>
        /// Also returns a writable List of the asset's own entries.
        /// </summary>
        public List<CharacterClassData> GetClassesAvailableOnFirstRun()
        {
            return classesAvailableOnFirstRun;
        }

        public UnitData GetPlayerUnitData()
        {
            return playerUnitData;
        }

        public ActionData GetFinishStatusEffectActionData()
        {
            return finishStatusEffectActionData;
        }

        public ActionData GetEnemyEndTurnFinishStatusEffectActionData()
        {
            return enemyEndTurnFinishStatusEffectActionData;
        }

        public InteractableData GetObjectiveHubPortal()
        {
            return objectiveHubPortal;
        }

        public InteractableData GetAbilityUpgradeDraft()
        {
            return abilityUpgradeDraft;
        }
        
        public ItemDraftCostData GetItemDraftCostData()
        {
            return itemDraftCostData;
        }

        /// <summary>
        /// Returns the capitalized ObjectivePortalRadiusMinMax field.
        /// </summary>
        public Range GetObjectivePortalRadiusMinMax()
        {
            return ObjectivePortalRadiusMinMax;
        }

        public InteractableData GetPartyJoinRunPortal()
        {
            return partyJoinRunPortal;
        }

        public InteractableData GetMapTable()
        {
            return mapTable;
        }

        public InteractableData GetRankedMapTable()
        {
            return rankedMapTable;
        }

        public InteractableData GetCombatStartVote()
        {
            return combatStartVote;
        }

        public UnitData GetRespawnOrbUnitData()
        {
            return respawnOrbUnitData;
        }

        /// <summary>
        /// Movement-per-point and grace distances, each converted from FixWrapper on every read.
        /// </summary>
        public Fix DistancePlayerUnitsPerMovementPoint => distancePlayerUnitsPerMovementPoint.ToFix();
        public Fix DistanceEnemyUnitsPerMovementPoint => distanceEnemyUnitsPerMovementPoint.ToFix();
        public Fix DistancePlayerGrace => distancePlayerGrace.ToFix();

        public LifePointsData GetLifePointsData()
        {
            return lifePointsData;
        }

        public LootGenData GetLootGenData()
        {
            return lootGenData;
        }

        /// <summary>
        /// Returns the message key itself; the property name adds Key, the field name does not.
        /// </summary>
        public string RequiresTargetNotifKey => requiresTargetNotif;

        public string GetCurrencyRequiredDescriptionFormatKey()
        {
            return currencyRequiredDescriptionFormat;
        }

        public string GetStatusEffectRequiredDescriptionFormatKey()
        {
            return statusEffectRequiredDescriptionFormat;
        }

        public ItemValueBalanceData GetItemValueBalanceData()
        {
            return itemValueBalanceData;
        }

        public PlayerLevelBalanceData GetPlayerLevelBalanceData() => playerLevelBalanceData;

        public BoostedXpBalanceData GetBoostedXpBalanceData()
        {
            return boostedXpBalanceData;
        }

        public CosmeticVaultData GetCosmeticVaultData()
        {
            return cosmeticVaultData;
        }

        /// <summary>
        /// Zero unless the asset sets the multiplier.
        /// </summary>
        public Fix GetDailyChallengeXpMultiplier()
        {
            return dailyChallengeXpMultiplier;
        }

        /// <summary>
        /// Can return null, because the field defaults to null.
        /// </summary>
        public HealthOrbData GetHealthOrbData()
        {
            return healthOrbData;
        }

        public AbilityGlobalUnlockData GetAbilityGlobalUnlockData()
        {
            return abilityGlobalUnlockData;
        }

        public DecorationData GetChunkProgressBlocker()
        {
            return chunkProgressBlocker;
        }

        /// <summary>
        /// Expression-bodied getters returning linked assets unchanged.
        /// </summary>
        public KnownStatusEffectsData GetKnownStatusEffectsData() => knownStatusEffectsData;
        public AbilityData GetKillLocalPlayerAbilityData() => killLocalPlayerAbilityData;
        public RarityTicketListData GetAbilityDraftUpgradeChanceData() => abilityDraftUpgradeChanceData;
        public RarityTicketListData GetStatusEffectDraftUpgradeChanceData() => statusEffectDraftUpgradeChanceData;
        public StatusDamageBonusesData GetGlobalStatusDamageBonusesData() => globalStatusDamageBonusesData;

        public PlayerRecordManifestData GetPlayerRecordManifestData()
        {
            return playerRecordManifestData;
        }

        public QuestData GetInitialQuest()
        {
            return initialQuest;
        }

        public int GetNumDailyQuestsPerDay()
        {
            return numDailyQuestsPerDay;
        }

        public QuestSetData GetDailyQuestSetData()
        {
            return dailyQuestSetData;
        }
        
        public QuestSetData GetAchievementQuestSetData()
        {
            return achievementQuestSetData;
        }

        /// <summary>
        /// The method name says Day where the field says Daily; it returns
        /// numMultiplayerDailyQuestsPerDay, default 2.
        /// </summary>
        public int GetNumMultiplayerDayQuestsPerDay()
        {
            return numMultiplayerDailyQuestsPerDay;
        }

        public ClockTime GetDailyQuestRefreshTimeUtc()
        {
            return dailyQuestRefreshTimeUtc;
        }

        public SeasonData GetCurrentSeasonData()
        {
            return currentSeasonData;
        }
        
        public VillainKillRankListData GetVillainKillRankListData()
        {
            return villainKillRankListData;
        }

        /// <summary>
        /// Returns seasonItemUnlockRewardListData.
        /// </summary>
        public SeasonItemUnlockRewardListData GetItemUnlockRewardListData()
        {
            return seasonItemUnlockRewardListData;
        }

        public PlayerRecordVariableData GetTaskQuestUnlockRecord()
        {
            return taskQuestUnlockRecord;
        }

        /// <summary>
        /// Returns the condition loaded either from this field's own key or from
        /// questsUnlockCondition via FormerlySerializedAs.
        /// </summary>
        public PlayerRecordCondition GetLogbookUnlockCondition()
        {
            return logbookUnlockCondition;
        }

        public PlayerRecordCondition GetPrologueCompleteCondition()
        {
            return prologueCompleteCondition;
        }

        public int GetMaxTrackedQuests()
        {
            return maxTrackedQuests;
        }

        public StatTagData GetStatTagData()
        {
            return statTagData;
        }

        public LootListData GetInnateBodyArmorListData() => innateBodyArmorListData;
        public LootListData GetInnateWeaponListData() => innateWeaponListData;

        /// <summary>
        /// IReadOnlyList views over the stored lists, with no copy made.
        /// </summary>
        public IReadOnlyList<EquipmentData> GetDefaultEquipment()
        {
            return defaultEquipment;
        }

        public IReadOnlyList<CosmeticData> GetDefaultCosmetics()
        {
            return defaultCosmetics;
        }

        /// <summary>
        /// Returns identifier strings only; resolving them to TrinketData is left to callers.
        /// </summary>
        public IReadOnlyList<string> GetDefaultTrinketDataIds()
        {
            return defaultTrinketDataIds;
        }

        /// <summary>
        /// Return type is written as String, the same type as string.
        /// </summary>
        public String GetDefaultVictoryEmote()
        {
            return defaultVictoryEmote;
        }

        public String GetDefaultDefeatEmote()
        {
            return defaultDefeatEmote;
        }

        public String GetDefaultEndTurnEmote()
        {
            return defaultEndTurnEmote;
        }

        /// <summary>
        /// Returned as stored; it has no initializer.
        /// </summary>
        public ChallengeRatingStageDifficultyMap GetChallengeRatingStageDifficultyMap() => challengeRatingStageDifficultyMap;

        /// <summary>
        /// 0 when the field is never set, since it has no initializer.
        /// </summary>
        public int MaxChallengeRating => maxChallengeRating;

        public int GetStageDifficultyMutatorTolerance() => stageDifficultyMutatorTolerance;

        /// <summary>
        /// Per-point rate only, converted with ToFix.
        /// </summary>
        public Fix GetMagicFindPerMutatorDifficultyPoint()
        {
            return magicFindPerMutatorDifficultyPoint.ToFix();
        }

        public Fix GetGoldMultiplierPerMutatorDifficultyPoint()
        {
            return goldMultiplierPerMutatorDifficultyPoint.ToFix();
        }

        public Fix GetXPMultiplierPerMutatorDifficultyPoint()
        {
            return xpMultiplierPerMutatorDifficultyPoint.ToFix();
        }
        
        /// <summary>
        /// Raw int multiplier, default 2.
        /// </summary>
        public int GetRespawnHpPercentMultiplier() => respawnHpPercentMultiplier;

        public CharacterClassData GetDefaultCharacterClassData()
        {
            return defaultCharacterClass;
        }

        public FixColor3 GetDefaultCharacterBodyTint()
        {
            return defaultCharacterBodyTint;
        }

        public FixColor3 GetDefaultCharacterPrimaryHairTint()
        {
            return defaultCharacterPrimaryHairTint;
        }

        public FixColor3 GetDefaultCharacterSecondaryHairTint()
        {
            return defaultCharacterSecondaryHairTint;
        }

        /// <summary>
        /// Full face decal list as IReadOnlyList over the stored list.
        /// </summary>
        public IReadOnlyList<CharacterFaceDecalData> GetAllCharacterFaceDecals()
        {
            return allCharacterFaceDecals;
        }

        public IReadOnlyList<CharacterFaceDecalData> GetDefaultCharacterFaceDecals()
        {
            return defaultCharacterFaceDecals;
        }

        /// <summary>
        /// Face decal bound getters return each Fix or FixVec2 exactly as stored; callers pair min
        /// with max themselves.
        /// </summary>
        public Fix GetMinCharacterFaceDecalScale()
        {
            return minCharacterFaceDecalScale;
        }

        public Fix GetMaxCharacterFaceDecalScale()
        {
            return maxCharacterFaceDecalScale;
        }

        public FixVec2 GetMinCharacterStandardFaceDecalExtents()
        {
            return minCharacterStandardFaceDecalExtents;
        }

        public FixVec2 GetMaxCharacterStandardFaceDecalExtents()
        {
            return maxCharacterStandardFaceDecalExtents;
        }

        public Fix GetMinCharacterEyesDecalSeparation()
        {
            return minCharacterEyesDecalSeparation;
        }

        public Fix GetMaxCharacterEyesDecalSeparation()
        {
            return maxCharacterEyesDecalSeparation;
        }

        public Fix GetMinCharacterEyesDecalY()
        {
            return minCharacterEyesDecalY;
        }

        public Fix GetMaxCharacterEyesDecalY()
        {
            return maxCharacterEyesDecalY;
        }

        /// <summary>
        /// Ranked, near-death and action-stack settings exposed as read-only properties over ints,
        /// strings and a reference; nothing is clamped or converted.
        /// </summary>
        public DifficultyData RankedDifficultyData => rankedDifficultyData;
        public int MaxRankedDifficultyLevel => maxRankedDifficultyLevel;
        public int SeasonTransitionRankedDifficultyLevelClamp => seasonTransitionRankDifficultyLevelClamp;
        public int RankedDeltaReductionCompoundingMultiplier => rankedDeltaReductionCompoundingMultiplier;
        /// <summary>
        /// Exposes rankedDeltaGainFlatPercent, the whole-number percent 30 by default.
        /// </summary>
        public int RankedDeltaGainFlatMultiplier => rankedDeltaGainFlatPercent;
        public string NearDeathStateName => nearDeathStateName;
        public int MaxActionStackSize => maxActionStackSize;

        public PlayerRecordWhitelistData PlayerRecordWhitelistData => playerRecordWhitelistData;

        public int WaveTurnThreshold => waveTurnThreshold;
        public string RecenterPlayerNotifTextKey => recenterPlayerNotifText;
        public string NotInRangeNotifTextKey => notInRangeNotifText;
        /// <summary>
        /// A property despite the Get prefix, so callers read it without parentheses.
        /// </summary>
        public Fix GetGlobalBlightAvoidance => globalBlightAvoidance;
        /// <summary>
        /// Reads manaOrbPickupData under a different name.
        /// </summary>
        public string SpawnOrbPickupDataGuid => manaOrbPickupData;
        public string BossPhaseStatusEffectId => bossPhaseStatusEffectId;
        public FixVec2 PickupSpawnRange => pickupSpawnRange;
        public FixVec2 PickupSearchRangePlayer => pickupSearchRangePlayer;
        public FixVec2 PickupSearchRangeCombatCenter => pickupSearchRangeCombatCenter;
        public Fix PushOrPullActionNodeBufferRadius => pushOrPullActionNodeBufferRadius;
        public Fix SpawnUnitBufferRadius => spawnUnitBufferRadius;
        /// <summary>
        /// IReadOnlyList views over the stored class and cosmetic set lists.
        /// </summary>
        public IReadOnlyList<CharacterClassData> AllCharacterClassData => allCharacterClassData;
        public IReadOnlyList<CosmeticSetData> AllCosmeticSets => allCosmeticSets;
        /// <summary>
        /// Converted from FixWrapper on each read; 0 unless set.
        /// </summary>
        public Fix GamepadVirtualReticleSpeed => gamepadVirtualReticleSpeed.ToFix();
        public AIMovementBehavior DefaultAiMovementBehavior => defaultAIMovementBehavior;
        public SetBonusListData SetBonuses => setBonuses;
        public string DynamicStatStatusEffectGuid => dynamicStatStatusEffectGuid;

        /// <summary>
        /// Identifiers of EquipmentData items that IsGrinderEasterEgg searches.
        /// GrinderEasterEggItemGuids exposes the list as a mutable List, so entries a caller adds
        /// are seen by later checks.
        /// </summary>
        [SerializeField] 
        [ScriptableObjectToGuidList("grinderEasterEggItemGuid", typeof(EquipmentData))]
        private List<string> grinderEasterEggItemGuids = new List<string>();
        public List<string> GrinderEasterEggItemGuids => grinderEasterEggItemGuids;

        /// <summary>
        /// Two ActionData identifiers, one for the grinder and one for its easter egg case, each
        /// returned as stored through its own property.
        /// </summary>
        [SerializeField]
        [ScriptableObjectToGuidAttribute("grinderActionDataGuid", typeof(ActionData))]
        private string grinderActionDataGuid = string.Empty;

        [ScriptableObjectToGuidAttribute("grinderEasterEggActionData", typeof(ActionData))]
        [SerializeField]
        private String grinderEasterEggActionDataGuid = String.Empty;

        public String GrinderActionDataGuid => grinderActionDataGuid;

        public String GrinderEasterEggActionDataGuid => grinderEasterEggActionDataGuid;

        /// <summary>
        /// Int value, default 500, returned as MaxCombatSimulationFrequencyMs.
        /// </summary>
        [Header("Combat Simulated Prediction")]
        [SerializeField]
        [Tooltip("the max frequency in seconds a combat simulated event may run")]
        private int maxCombatSimulationFrequencyMs = 500;
        public int MaxCombatSimulationFrequencyMs => maxCombatSimulationFrequencyMs;

        /// <summary>
        /// Simulation switch, true by default.
        /// </summary>
        [SerializeField]
        [Tooltip("Whether combat simulation is enabled")]
        private bool combatSimulationIsEnabled = true;
        public bool CombatSimulationIsEnabled => combatSimulationIsEnabled;

        /// <summary>
        /// Linear search over grinderEasterEggItemGuids that returns on the first match. A miss
        /// against 5 GUIDs costs 5 comparisons, and an empty list always gives false. Duplicate
        /// entries change nothing, and a null guid matches only a null entry.
        /// </summary>
        public bool IsGrinderEasterEgg(String guid)
        {
            foreach (var easterEggItemGuid in grinderEasterEggItemGuids)
            {
                // String == compares ordinally and is case-sensitive, so "Abc" and "abc" count as
                // different identifiers here.
                if (guid == easterEggItemGuid)
                    return true;
            }

            // Reached only when no entry matched, including when the list is empty.
            return false;
        }

        /// <summary>
        /// Returns the linked client-only settings asset.
        /// </summary>
        public ClientOnlyPropertiesData GetClientOnlyPropertiesData() => clientOnlyPropertiesData;
    }
}
