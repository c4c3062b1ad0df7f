/*
 * Holds the game's global tuning values and references to other data assets as serialized fields
 * on one ScriptableObject asset, and exposes each through a read-only getter or property. No
 * member assigns a field after load, so every reader sees the values stored on the asset.
 * Fixed-point settings kept as FixWrapper are converted with ToFix on each read, while fields
 * typed as Fix are returned as stored. List getters return the serialized list itself: some are
 * typed IReadOnlyList, others are typed as a mutable List. The only member with logic is
 * IsGrinderEasterEgg, a linear lookup over a configured id list.
 */
using System;
using System.Collections.Generic;
using FixedPointy;
using LansaLix.Ares.SharedEnums;
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs {
    /// <summary>
    /// The attribute supplies the default asset file name and the menu path under which this
    /// settings asset is created. The class is sealed, and its only state is the serialized fields
    /// declared below.
    /// </summary>
    [CreateAssetMenu(fileName = "GlobalGameData", menuName = "Artemis/GlobalGameData")]
    public sealed class GlobalGameData : ScriptableObject {
        // These are fields that must stay the same on both client and server.
        // Do not add a field here if it's only used on the client.
        #region Shared client-server properties

        [SerializeField, Header("Shared client-server properties")]
        private FixWrapper playerNonCombatSpeed = new FixWrapper(9);
        /// <summary>
        /// The combat speed defaults to 9, the same as the non-combat speed, so nothing differs
        /// between the two states until the asset sets them apart.
        /// </summary>
        [SerializeField] private FixWrapper playerCombatSpeed = new FixWrapper(9);
        /// <summary>
        /// Fix.Ratio(3,1) is 3 divided by 1, so both pickup radii default to exactly 3 units in
        /// fixed point, with no float rounding.
        /// </summary>
        [SerializeField] private FixWrapper playerCurrencyCollectRadius = new FixWrapper(Fix.Ratio(3,1));
        [SerializeField] private FixWrapper playerHealthPodCollectRadius = new FixWrapper(Fix.Ratio(3,1));
        [SerializeField] private FixWrapper playerEnterCombatTimerDuration = new FixWrapper(5);
        /// <summary>
        /// The list is created inline, so a freshly created asset starts with an empty list rather
        /// than null.
        /// </summary>
        [SerializeField] private List<PurchasableStatusEffectEntryData> playerPurchasableStatusEffects = new List<PurchasableStatusEffectEntryData>();
        /// <summary>
        /// Also created inline, so GetEquipmentTypeToReservedAbilitySlotIndexMap returns an object
        /// rather than null on a new asset.
        /// </summary>
        [SerializeField] private EquipmentTypeToReservedAbilitySlotIndexMapData equipmentTypeToReservedAbilitySlotIndexMap = new EquipmentTypeToReservedAbilitySlotIndexMapData();
        
        /// <summary>
        /// These four delay properties and the two simulation properties below sit in the shared
        /// region, but their backing fields are declared near the end of the class under the
        /// client-only region. Each FixWrapper delay defaults to 0 and is converted on every read.
        /// </summary>
        public Fix EndCombatUIDisplayDelay => endCombatUIDisplayDelay.ToFix();
        public Fix EndCombatZoneDeletionDelay => endCombatZoneDeletionDelay.ToFix();
        public Fix EndCombatRespawnPlayerDelay => endCombatRespawnPlayerDelay.ToFix();
        public Fix EndCombatDefeatUIDelay => endCombatDefeatUIDelay.ToFix();
        /// <summary>
        /// Returned as a plain int with no unit conversion. The default is 500.
        /// </summary>
        public int MaxCombatSimulationFrequencyMs => maxCombatSimulationFrequencyMs;
        public bool CombatSimulationIsEnabled => combatSimulationIsEnabled;
        
        /// <summary>
        /// Each call runs ToFix on the wrapper again. No result is cached, so a value changed on
        /// the asset in the editor is picked up on the next call.
        /// </summary>
        public Fix GetPlayerNonCombatSpeed() { return playerNonCombatSpeed.ToFix(); }
        public Fix GetPlayerCombatSpeed() { return playerCombatSpeed.ToFix(); }
        public Fix GetPlayerCurrencyCollectRadius() { return playerCurrencyCollectRadius.ToFix(); }
        public Fix GetPlayerHealthPodCollectRadius() { return playerHealthPodCollectRadius.ToFix(); }
        public Fix PlayerEnterCombatTimerDuration => playerEnterCombatTimerDuration.ToFix();
        /// <summary>
        /// Returns the same list instance typed as IReadOnlyList. Callers get no copy, so they see
        /// later edits to the asset's list.
        /// </summary>
        public IReadOnlyList<PurchasableStatusEffectEntryData> GetPlayerPurchasableStatusEffects() { return playerPurchasableStatusEffects; }
       public EquipmentTypeToReservedAbilitySlotIndexMapData GetEquipmentTypeToReservedAbilitySlotIndexMap() { return equipmentTypeToReservedAbilitySlotIndexMap; }
       
        #endregion

        /// <summary>
        /// The property is declared above its backing field. C# member order has no effect on
        /// lookup, so this compiles and behaves like any other getter.
        /// </summary>
        public EnemyBalanceData EnemyBalanceData => enemyBalanceData;
        [SerializeField] private EnemyBalanceData enemyBalanceData;
        /// <summary>
        /// Returned as a raw int through GetLayerSuffixesStartBeingAdded. The default is 0.
        /// </summary>
        [SerializeField] private int layerSuffixesStartBeingAdded = 0;
        [SerializeField][AssertNotNull] private PartySpawnPositionsData partySpawnPositionsData;

        public int GetLayerSuffixesStartBeingAdded() { return layerSuffixesStartBeingAdded; }
        public PartySpawnPositionsData PartySpawnPositionsData => partySpawnPositionsData;

        /// <summary>
        /// The defaults put the rear plane 0.5 behind the front plane at 0, and the left and right
        /// flanks at -0.25 and +0.25. That gives a formation box 0.5 deep and 0.5 wide, centred on
        /// zero sideways.
        /// </summary>
        [SerializeField] private FixWrapper enemyFormationFrontPlane = new FixWrapper(0f);
        [SerializeField] private FixWrapper enemyFormationRearPlane = new FixWrapper(-0.5f);
        [SerializeField] private FixWrapper enemyFormationLeftFlankPlane = new FixWrapper(-0.25f);
        [SerializeField] private FixWrapper enemyFormationRightFlankPlane = new FixWrapper(0.25f);   
        /// <summary>
        /// The minimum and maximum patrol times default to 1.5 and 3. The class returns each bound
        /// separately and does not check that min is below max.
        /// </summary>
        [SerializeField] private FixWrapper enemyPatrolMinTimeBetween = new FixWrapper(1.5f);
        [SerializeField] private FixWrapper enemyPatrolMaxTimeBetween = new FixWrapper(3f);
        /// <summary>
        /// The edge-distance bounds for reinforcements default to 1 and 4. As with the patrol
        /// times, the two bounds are read independently.
        /// </summary>
        [SerializeField] private FixWrapper enemyReinforcementMinDistFromEdge = new FixWrapper(1);
        [SerializeField] private FixWrapper enemyReinforcementMaxDistFromEdge = new FixWrapper(4);

        /// <summary>
        /// The value is a fraction, not a percent. With the default 0.8 and a previous wave of 10
        /// enemies, the next wave is due once 8 of them are dead.
        /// </summary>
        [Tooltip("An enemy wave will spawn when this percent of the previous wave has been killed. Value is 0-1.")]
        [SerializeField] private FixWrapper enemySpawnWaveWhenPrevWavePercent = new FixWrapper(0.8f);
        
        /// <summary>
        /// Worked with the field below: at the default interaction distance of 2 and an inset of
        /// 0.15, a click-to-move toward an entity aims to stop about 1.85 units from it.
        /// </summary>
        [SerializeField] private FixWrapper interactionDistance = new FixWrapper(2);
        [Tooltip("When the player clicks an entity to move to it, how far inside the Interaction Distance should it go.")]
        [SerializeField] private FixWrapper clickMoveDistInsideInteractionDistance = new FixWrapper(0.15f);
        [SerializeField] private Fix pickupActivationDistance = new Fix(2);
        [SerializeField] private Fix lootActivationDistance = new Fix(2);

        /// <summary>
        /// The default loot collision is built inline from a collision type, a circle shape and two
        /// float parameters. GetDefaultLootCollisionData returns this stored value.
        /// </summary>
        [SerializeField] private CollisionData defaultLootCollisionData = new CollisionData(CollisionType.Player, CollisionShape.Circle, 0.35f, 0.8f);

        /// <summary>
        /// The Range defaults to Fix.Zero through Fix.One, so rewards spawn within one unit of the
        /// combat center until the asset changes it.
        /// </summary>
        [Tooltip("This determines how far away interactables spawn from the combat center")]
        [SerializeField] private Range rewardSpawningRadiusMinMax = new Range(Fix.Zero, Fix.One);
        /// <summary>
        /// Each entry is a two-component fixed-point vector. The list is returned through
        /// EndCombatRewardsSpawnLocations typed as a mutable List, not as IReadOnlyList.
        /// </summary>
        [Tooltip("Arc-distance coordinates for rewards")]
        [SerializeField] private List<FixVec2> endCombatRewardsSpawnLocations = new List<FixVec2>();
        [Tooltip("Arc-distance coordinates for rewards")]
        [SerializeField] private List<FixVec2> endCombatInteractableSpawnLocations = new List<FixVec2>();
        /// <summary>
        /// Like the reward radius, this Range defaults to 0 through 1.
        /// </summary>
        [Tooltip("This determines how far away loot items spawn from a loot chest")]
        [SerializeField] private Range lootSpawningRadiusMinMax = new Range(Fix.Zero, Fix.One);
        /// <summary>
        /// A Range used as an arc rather than a distance. The default bounds are 0 and 1.
        /// </summary>
        [Tooltip("This determines the radial arc within which loot will spawn from an interactable")]
        [SerializeField] private Range interactableLootSpawningArcMinMax = new Range(Fix.Zero, Fix.One);
        /// <summary>
        /// Initialised from the FixWrapper.Quarter constant rather than a literal.
        /// GetLootSpawningCollisionRadius converts it with ToFix.
        /// </summary>
        [Tooltip("This determines how far away loot items will spawn from each other when spawned from a loot chest")]
        [SerializeField] private FixWrapper lootSpawningCollisionRadius = FixWrapper.Quarter;
        /// <summary>
        /// A plain int with a default of 2, returned unchanged by GetTalentPointsSpendPerRow.
        /// </summary>
        [Tooltip("The number of talent points that must be spent to unlock each additional row")]
        [SerializeField] private int talentPointsSpendPerRow = 2;
        
        /// <summary>
        /// These getters each convert one wrapper field on every call. Callers that need a
        /// formation box read all four planes separately.
        /// </summary>
        public Fix GetEnemyFormationFrontPlane() { return enemyFormationFrontPlane.ToFix(); }
        public Fix GetEnemyFormationRearPlane() { return enemyFormationRearPlane.ToFix(); }
        public Fix GetEnemyFormationLeftFlankPlane() { return enemyFormationLeftFlankPlane.ToFix(); }
        public Fix GetEnemyFormationRightFlankPlane() { return enemyFormationRightFlankPlane.ToFix(); }
        public Fix GetEnemyPatrolMinTimeBetween() { return enemyPatrolMinTimeBetween.ToFix(); }
        public Fix GetEnemyPatrolMaxTimeBetween() { return enemyPatrolMaxTimeBetween.ToFix(); }
        public Fix GetEnemyReinforcementMinDistFromEdge() { return enemyReinforcementMinDistFromEdge.ToFix(); }
        public Fix GetEnemyReinforcementMaxDistFromEdge() { return enemyReinforcementMaxDistFromEdge.ToFix(); }
        /// <summary>
        /// Returns the 0 to 1 fraction as Fix, for example 0.8 rather than 80. Code comparing it
        /// against a kill ratio must use the same scale.
        /// </summary>
        public Fix GetEnemySpawnWaveWhenPrevWavePercent() { return enemySpawnWaveWhenPrevWavePercent.ToFix(); }
                                                            
        /// <summary>
        /// Both interaction values come back as fresh Fix conversions of their wrappers.
        /// </summary>
        public Fix GetInteractionDistance() { return interactionDistance.ToFix(); }
        public Fix GetClickMoveDistInsideInteractionDistance() { return clickMoveDistInsideInteractionDistance.ToFix(); }
        /// <summary>
        /// Returns the stored Fix directly, with no ToFix step.
        /// </summary>
        public Fix GetPickupActivationDistance() { return pickupActivationDistance; }
        public Fix GetLootActivationDistance() { return lootActivationDistance; }

        /// <summary>
        /// Returns the field itself; the class builds no new CollisionData per call.
        /// </summary>
        public CollisionData GetDefaultLootCollisionData() { return defaultLootCollisionData; }
        
        /// <summary>
        /// The loot, arc and reward Range getters all hand back the stored field without checking
        /// its bounds.
        /// </summary>
        public Range GetRewardSpawningRadiusMinMax() { return rewardSpawningRadiusMinMax; }
        /// <summary>
        /// Exposed as List, so anything added or removed through this property changes the list
        /// every later reader sees.
        /// </summary>
        public List<FixVec2> EndCombatRewardsSpawnLocations => endCombatRewardsSpawnLocations;
        public List<FixVec2> EndCombatInteractableSpawnLocations => endCombatInteractableSpawnLocations;
        
        public Range GetLootSpawningRadiusMinMax() { return lootSpawningRadiusMinMax; }
        public Range GetInteractableLootSpawningArcMinMax() { return interactableLootSpawningArcMinMax; }
        
        /// <summary>
        /// Converts the wrapper on each read, as the other FixWrapper getters do.
        /// </summary>
        public Fix GetLootSpawningCollisionRadius() { return lootSpawningCollisionRadius.ToFix(); }
        
        /// <summary>
        /// Returns the raw count; the class does no rounding or clamping.
        /// </summary>
        public int GetTalentPointsSpendPerRow() {
            return talentPointsSpendPerRow;
        }

        #region Run configurations

        /// <summary>
        /// Three separate run configurations: standard, ranked and daily challenge. The class does
        /// not choose between them; callers pick the getter for the mode they need.
        /// </summary>
        [SerializeField][AssertNotNull] private RunConfigurationData standardRunConfigurationData;
        [SerializeField][AssertNotNull] private RunConfigurationData rankedRunConfigurationData;
        [SerializeField][AssertNotNull] private RunConfigurationData dailyChallengeRunConfigurationData;

        /// <summary>
        /// Returns the standard configuration reference as stored.
        /// </summary>
        public RunConfigurationData GetStandardRunConfigurationData() {
            return standardRunConfigurationData;
        }

        public RunConfigurationData GetRankedRunConfigurationData() {
            return rankedRunConfigurationData;
        }

        public RunConfigurationData GetDailyChallengeRunConfigurationData() {
            return dailyChallengeRunConfigurationData;
        }
        #endregion

        #region First run stuff

        /// <summary>
        /// Both first-run lists start empty and are returned as mutable List instances by the
        /// getters below.
        /// </summary>
        [SerializeField] private List<PlayerRecordVariableData> firstStageCompletionRecordUpdates = new List<PlayerRecordVariableData>();
        [SerializeField] private List<CharacterClassData> classesAvailableOnFirstRun = new List<CharacterClassData>();

        /// <summary>
        /// Returns the serialized list itself, so edits made through it persist for other callers
        /// in the same session.
        /// </summary>
        public List<PlayerRecordVariableData> GetFirstStageCompletionRecordUpdates() {
            return firstStageCompletionRecordUpdates;
        }

        /// <summary>
        /// As above, the caller gets the asset's own list, not a copy.
        /// </summary>
        public List<CharacterClassData> GetClassesAvailableOnFirstRun() {
            return classesAvailableOnFirstRun;
        }

        #endregion
        
        #region Final boss

        /// <summary>
        /// A single configuration reference for the final boss, returned as is.
        /// </summary>
        [SerializeField][AssertNotNull] private FinalVillainConfigurationData finalVillainConfigurationData;
        
        public FinalVillainConfigurationData GetFinalVillainConfigurationData() {
            return finalVillainConfigurationData;
        }

        #endregion

        #region Daily challenge

        /// <summary>
        /// The daily challenge scoring and generation data are held as two separate asset
        /// references.
        /// </summary>
        [SerializeField][AssertNotNull] private DailyChallengeScoringData dailyChallengeScoringData;
        [SerializeField][AssertNotNull] private DailyChallengeGenerationData dailyChallengeGenerationData;

        /// <summary>
        /// Returns the scoring reference unchanged.
        /// </summary>
        public DailyChallengeScoringData GetDailyChallengeScoringData() {
            return dailyChallengeScoringData;
        }
        
        public DailyChallengeGenerationData GetDailyChallengeGenerationData() {
            return dailyChallengeGenerationData;
        }

        #endregion

        #region World Gen
        /// <summary>
        /// The type is qualified as WorldGen.Stage, a Stage type reached through WorldGen. The
        /// getter below returns the configured first-run stage.
        /// </summary>
        [SerializeField][AssertNotNull] private WorldGen.Stage worldGenFirstRunStage;
        public WorldGen.Stage GetWorldGenFirstRunStage() {
            return worldGenFirstRunStage;
        }
        #endregion
        
        #region Player Record

        /// <summary>
        /// Three player-record references, each returned by its own getter with no processing.
        /// </summary>
        [SerializeField][AssertNotNull] private GlobalPlayerRecordUpdateListData filteredPlayerRecordUpdates;
        [SerializeField][AssertNotNull] private PlayerRecordPatchData playerRecordPatchData;
        [SerializeField][AssertNotNull] private NarrativeStageTransportData narrativeStageTransportData;
        
        public GlobalPlayerRecordUpdateListData GetFilteredPlayerRecordUpdates() {
            return filteredPlayerRecordUpdates;
        }

        /// <summary>
        /// Returns the patch data reference as stored.
        /// </summary>
        public PlayerRecordPatchData GetPlayerRecordPatchData() {
            return playerRecordPatchData;
        }
        

        /// <summary>
        /// Returns the narrative transport reference unchanged.
        /// </summary>
        public NarrativeStageTransportData GetNarrativeStageTransportData() {
            return narrativeStageTransportData;
        }

        #endregion

        #region Units

        /// <summary>
        /// Unit data for the player, returned as is.
        /// </summary>
        [SerializeField][AssertNotNull] private UnitData playerUnitData;
        public UnitData GetPlayerUnitData() { return playerUnitData; }
        #endregion

        #region Player Death
        /// <summary>
        /// Two separate action assets: one for finishing status effects and one for the enemy
        /// end-turn variant. They are exposed by the two getters below.
        /// </summary>
        [SerializeField][AssertNotNull] private ActionData finishStatusEffectActionData;
        [SerializeField][AssertNotNull] private ActionData enemyEndTurnFinishStatusEffectActionData;
        
        public ActionData GetFinishStatusEffectActionData() { return finishStatusEffectActionData; }
        public ActionData GetEnemyEndTurnFinishStatusEffectActionData() { return enemyEndTurnFinishStatusEffectActionData; }
        #endregion

        #region Combat World Prefabs
        /// <summary>
        /// The portal and draft interactables and the draft cost data are plain references. Each is
        /// returned as stored.
        /// </summary>
        [SerializeField][AssertNotNull] private InteractableData objectiveHubPortal;
        [SerializeField][AssertNotNull] private InteractableData abilityUpgradeDraft;
        [SerializeField][AssertNotNull] private ItemDraftCostData itemDraftCostData;
        /// <summary>
        /// This field's name starts with a capital letter, unlike its neighbours. It defaults to a
        /// 0 to 1 Range and is read through GetObjectivePortalRadiusMinMax.
        /// </summary>
        [SerializeField] private Range ObjectivePortalRadiusMinMax = new Range(Fix.Zero, Fix.One);
        public InteractableData GetObjectiveHubPortal() { return objectiveHubPortal; }
        public InteractableData GetAbilityUpgradeDraft() { return abilityUpgradeDraft; }
        public ItemDraftCostData GetItemDraftCostData() { return itemDraftCostData; }
        public Range GetObjectivePortalRadiusMinMax() { return ObjectivePortalRadiusMinMax; }
        #endregion

        #region Run Interactions
        /// <summary>
        /// Four interactable references and one decoration reference for run-level interactions,
        /// each with a matching getter.
        /// </summary>
        [SerializeField][AssertNotNull] private InteractableData partyJoinRunPortal;
        [SerializeField] [AssertNotNull] private InteractableData mapTable;
        [SerializeField] [AssertNotNull] private InteractableData rankedMapTable;
        [SerializeField] [AssertNotNull] private InteractableData combatStartVote;
        [SerializeField] [AssertNotNull] private DecorationData chunkProgressBlocker;
        
        /// <summary>
        /// Returns the portal reference unchanged.
        /// </summary>
        public InteractableData GetPartyJoinRunPortal() { return partyJoinRunPortal; }
        public InteractableData GetMapTable() { return mapTable; }
        public InteractableData GetRankedMapTable() { return rankedMapTable; }
        public InteractableData GetCombatStartVote() { return combatStartVote; }
        public DecorationData GetChunkProgressBlocker() { return chunkProgressBlocker; }
        #endregion

        #region Respawn Orb
        /// <summary>
        /// A second Respawn Orb region further down holds the HP multiplier. This one holds only
        /// the orb's unit data.
        /// </summary>
        [SerializeField][AssertNotNull] private UnitData respawnOrbUnitData;
        
        public UnitData GetRespawnOrbUnitData() { return respawnOrbUnitData; }
        #endregion

        #region Movement
        /// <summary>
        /// A worked example using the default of 3: spending 2 movement points moves a player unit
        /// 6 units.
        /// </summary>
        [SerializeField][Tooltip("The distance in units (meters) to move per movement point spent")]
        private FixWrapper distancePlayerUnitsPerMovementPoint = new FixWrapper(Fix.Ratio(3, 1));
        /// <summary>
        /// The enemy rate is a separate field, so player and enemy movement can be tuned
        /// independently. Both default to 3 per point.
        /// </summary>
        [SerializeField][Tooltip("The distance in units (meters) to move per movement point spent")]
        private FixWrapper distanceEnemyUnitsPerMovementPoint = new FixWrapper(Fix.Ratio(3, 1));
        /// <summary>
        /// Fix.Ratio(1,3) is one third of a unit, kept as an exact ratio rather than a rounded
        /// float.
        /// </summary>
        [SerializeField][Tooltip("The distance that can be moved without spending mana")]
        private FixWrapper distancePlayerGrace = new FixWrapper(Fix.Ratio(1, 3));
        
        /// <summary>
        /// The three movement properties each convert their wrapper with ToFix on every access.
        /// </summary>
        public Fix DistancePlayerUnitsPerMovementPoint => distancePlayerUnitsPerMovementPoint.ToFix();
        public Fix DistanceEnemyUnitsPerMovementPoint => distanceEnemyUnitsPerMovementPoint.ToFix();
        public Fix DistancePlayerGrace => distancePlayerGrace.ToFix();
        #endregion
        
        #region Progress Bar
        /// <summary>
        /// Created inline, so GetLifePointsData returns an object on a new asset.
        /// </summary>
        [SerializeField] private LifePointsData lifePointsData = new LifePointsData();
        public LifePointsData GetLifePointsData() {
            return lifePointsData;
        }
        #endregion
        
        #region Loot gen
        /// <summary>
        /// Also created inline and returned as the same instance on every call.
        /// </summary>
        [SerializeField] private LootGenData lootGenData = new LootGenData();
        public LootGenData GetLootGenData() {
            return lootGenData;
        }
        
        #endregion
        
        #region Notif
        /// <summary>
        /// The field holds a localisation key string. The property below returns that key
        /// unchanged, not translated text.
        /// </summary>
        [Tooltip("Text of Requires Target notif")]
        [SerializeField][Localize(true)]
        private string requiresTargetNotif = "Msg_RequiresTarget";
        
        /// <summary>
        /// Callers must resolve this key themselves, because no lookup happens here.
        /// </summary>
        public string RequiresTargetNotifKey => requiresTargetNotif;
        #endregion
        
        #region Unaffordable Description

        /// <summary>
        /// Both fields hold key strings marked for localisation. The getters return the keys, and
        /// any formatting of them happens outside this class.
        /// </summary>
        [SerializeField, Localize(true)] private string currencyRequiredDescriptionFormat = "Msg_Unaffordable";
        [SerializeField, Localize(true)] private string statusEffectRequiredDescriptionFormat = "Msg_StatusEffectRequired";

        /// <summary>
        /// Returns the key as stored.
        /// </summary>
        public string GetCurrencyRequiredDescriptionFormatKey() {
            return currencyRequiredDescriptionFormat;
        }

        public string GetStatusEffectRequiredDescriptionFormatKey() {
            return statusEffectRequiredDescriptionFormat;
        }

        #endregion

        /// <summary>
        /// Created inline, so the getter never returns null for a newly created asset.
        /// </summary>
        [SerializeField] private ItemValueBalanceData itemValueBalanceData = new ItemValueBalanceData();
        public ItemValueBalanceData GetItemValueBalanceData() {
            return itemValueBalanceData;
        }

        #region Levelling and XP

        /// <summary>
        /// Three levelling-related references, each with its own getter.
        /// </summary>
        [SerializeField] [AssertNotNull] private PlayerLevelBalanceData playerLevelBalanceData;
        [SerializeField] [AssertNotNull] private BoostedXpBalanceData boostedXpBalanceData;
        [SerializeField] [AssertNotNull] private CosmeticVaultData cosmeticVaultData;
        
        /// <summary>
        /// Returns the level balance reference unchanged.
        /// </summary>
        public PlayerLevelBalanceData GetPlayerLevelBalanceData() {
            return playerLevelBalanceData;
        }
        
        public BoostedXpBalanceData GetBoostedXpBalanceData() {
            return boostedXpBalanceData;
        }
        
        public CosmeticVaultData GetCosmeticVaultData() {
            return cosmeticVaultData;
        }

        /// <summary>
        /// Stored as Fix directly and defaults to Fix.Zero. If the asset leaves it unset, the
        /// getter returns a multiplier of 0.
        /// </summary>
        [SerializeField] private Fix dailyChallengeXpMultiplier = Fix.Zero;
        
        public Fix GetDailyChallengeXpMultiplier() {
            return dailyChallengeXpMultiplier;
        }


        #endregion
        
        #region Item Draft
        /// <summary>
        /// Created inline; GetAbilityGlobalUnlockData returns this same instance every time.
        /// </summary>
        [SerializeField] private AbilityGlobalUnlockData abilityGlobalUnlockData = new AbilityGlobalUnlockData();
        public AbilityGlobalUnlockData GetAbilityGlobalUnlockData() {
            return abilityGlobalUnlockData;
        }
        
        #endregion


        #region Player Chain Combo

        /// <summary>
        /// Combat-related references for health orbs, the kill ability, draft upgrade chances and
        /// global status damage bonuses, each exposed by its own getter.
        /// </summary>
        [SerializeField] private HealthOrbData healthOrbData;
        [SerializeField] [AssertNotNull] private AbilityData killLocalPlayerAbilityData;
        [SerializeField] [AssertNotNull] private RarityTicketListData abilityDraftUpgradeChanceData;
        [SerializeField] [AssertNotNull] private RarityTicketListData statusEffectDraftUpgradeChanceData;
        [SerializeField] [AssertNotNull] private StatusDamageBonusesData globalStatusDamageBonusesData;

        [SerializeField][AssertNotNull] private List<ActionTagData>  damageTypeActionTags = new List<ActionTagData>();
        
        public HealthOrbData GetHealthOrbData() {
            return healthOrbData;
        }
        public KnownStatusEffectsData GetKnownStatusEffectsData() {
            return knownStatusEffectsData;
        }

        /// <summary>
        /// The backing field for GetKnownStatusEffectsData above.
        /// </summary>
        [SerializeField] [AssertNotNull] private KnownStatusEffectsData knownStatusEffectsData;
        
        public AbilityData GetKillLocalPlayerAbilityData() {
            return killLocalPlayerAbilityData;
        }

        /// <summary>
        /// The ability and status-effect draft upgrade chances are separate RarityTicketListData
        /// assets, read through two getters.
        /// </summary>
        public RarityTicketListData GetAbilityDraftUpgradeChanceData() {
            return abilityDraftUpgradeChanceData;
        }
        
        public RarityTicketListData GetStatusEffectDraftUpgradeChanceData() {
            return statusEffectDraftUpgradeChanceData;
        }
        
        public StatusDamageBonusesData GetGlobalStatusDamageBonusesData() {
            return globalStatusDamageBonusesData;
        }

        /// <summary>
        /// Typing the result as IReadOnlyList stops callers adding tags through this API. They
        /// still see the live list.
        /// </summary>
        public IReadOnlyList<ActionTagData> GetDamageTypeActionTags() {
            return damageTypeActionTags;
        }
        
        #endregion
        
        #region NPC Dialogue
        
        /// <summary>
        /// A single reference to the NPC dialogue list, returned as is.
        /// </summary>
        [SerializeField] private NpcDialogueDataListData npcListData;
        
        public NpcDialogueDataListData GetNpcListData() {
            return npcListData;
        }
        #endregion
        
        #region Quests
        /// <summary>
        /// Quest configuration fields. The two list fields are created inline; the asset references
        /// have no initializers.
        /// </summary>
        [SerializeField] private PlayerRecordManifestData playerRecordManifestData;
        [SerializeField] private QuestData initialQuest;
        [SerializeField] private List<QuestSetContainerData> activeQuestSetContainers = new List<QuestSetContainerData>();
        [SerializeField] private List<SuperlativeSetData> activeSuperlativeSetDatas = new List<SuperlativeSetData>();
        
        /// <summary>
        /// Defaults to 3 daily quests, with 2 for the multiplayer count on the next line.
        /// </summary>
        [SerializeField] private int numDailyQuestsPerDay = 3;
        [SerializeField] private int numMultiplayerDailyQuestsPerDay = 2;
        [SerializeField] private QuestSetData dailyQuestSetData;
        [SerializeField] private QuestSetData achievementQuestSetData;
        
        [SerializeField] private PlayerRecordVariableData taskQuestUnlockRecord;
        /// <summary>
        /// The attribute lets values serialized under the key questsUnlockCondition load into this
        /// field. Removing it would leave that value unset on any asset still stored under that
        /// key.
        /// </summary>
        [FormerlySerializedAs("questsUnlockCondition")]
        [SerializeField] private PlayerRecordCondition logbookUnlockCondition;
        [SerializeField] private PlayerRecordCondition prologueCompleteCondition;
        
        /// <summary>
        /// Created inline, so GetDailyQuestRefreshTimeUtc returns an object on a new asset.
        /// </summary>
        [SerializeField] private ClockTime dailyQuestRefreshTimeUtc = new ClockTime();
        /// <summary>
        /// Defaults to 4 and is returned raw by GetMaxTrackedQuests.
        /// </summary>
        [SerializeField] private int maxTrackedQuests = 4;
        public PlayerRecordManifestData GetPlayerRecordManifestData() {
            return playerRecordManifestData;
        }
        
        public QuestData GetInitialQuest() {
            return initialQuest;
        }
        
        /// <summary>
        /// Returns the container list typed read-only, as the same instance.
        /// </summary>
        public IReadOnlyList<QuestSetContainerData> GetActiveQuestSetContainers() {
            return activeQuestSetContainers;
        }

        public IReadOnlyList<SuperlativeSetData> GetActiveSuperlativeSetDatas() {
            return activeSuperlativeSetDatas;
        }
        
        public int GetNumDailyQuestsPerDay() {
            return numDailyQuestsPerDay;
        }
        
        public QuestSetData GetDailyQuestSetData() {
            return dailyQuestSetData;
        }
        
        public QuestSetData GetAchievementQuestSetData() {
            return achievementQuestSetData;
        }
        
        /// <summary>
        /// The getter's name says DayQuests while the field says DailyQuests. It returns
        /// numMultiplayerDailyQuestsPerDay.
        /// </summary>
        public int GetNumMultiplayerDayQuestsPerDay() {
            return numMultiplayerDailyQuestsPerDay;
        }
        
        /// <summary>
        /// Returns the stored ClockTime instance, not a copy.
        /// </summary>
        public ClockTime GetDailyQuestRefreshTimeUtc() {
            return dailyQuestRefreshTimeUtc;
        }
        
        /// <summary>
        /// Current season reference, returned by the getter below.
        /// </summary>
        [SerializeField][AssertNotNull] private SeasonData currentSeasonData;
        
        public SeasonData GetCurrentSeasonData() {
            return currentSeasonData;
        }

        [SerializeField][AssertNotNull] private VillainKillRankListData villainKillRankListData;

        public VillainKillRankListData GetVillainKillRankListData() {
            return villainKillRankListData;
        }

        [SerializeField][AssertNotNull] private SeasonItemUnlockRewardListData seasonItemUnlockRewardListData;

        /// <summary>
        /// The getter drops the Season prefix from the field name, but it returns
        /// seasonItemUnlockRewardListData.
        /// </summary>
        public SeasonItemUnlockRewardListData GetItemUnlockRewardListData() {
            return seasonItemUnlockRewardListData;
        }
        
        public PlayerRecordVariableData GetTaskQuestUnlockRecord() {
            return taskQuestUnlockRecord;
        }
        
        /// <summary>
        /// Returns the condition stored in logbookUnlockCondition, including any value loaded
        /// through the old serialized key.
        /// </summary>
        public PlayerRecordCondition GetLogbookUnlockCondition() {
            return logbookUnlockCondition;
        }
        
        public PlayerRecordCondition GetPrologueCompleteCondition() {
            return prologueCompleteCondition;
        }

        /// <summary>
        /// Returns the raw int; the class does no clamping.
        /// </summary>
        public int GetMaxTrackedQuests() {
            return maxTrackedQuests;
        }
        
        #endregion
        
        #region Stats
        
        /// <summary>
        /// Stat tag reference, returned unchanged.
        /// </summary>
        [SerializeField] private StatTagData statTagData;
        
        public StatTagData GetStatTagData() {
            return statTagData;
        }
        
        #endregion
        
        #region Innates

        /// <summary>
        /// Two innate loot lists, for body armour and weapons, each with its own getter.
        /// </summary>
        [SerializeField] private LootListData innateBodyArmorListData;
        [SerializeField] private LootListData innateWeaponListData;
      
        public LootListData GetInnateBodyArmorListData() {
            return innateBodyArmorListData;
        }
        
        public LootListData GetInnateWeaponListData() {
            return innateWeaponListData;
        }
        
        #endregion
        
        /// <summary>
        /// The default equipment and cosmetics are asset references. The default trinkets below are
        /// stored as id strings instead.
        /// </summary>
        [SerializeField] private List<EquipmentData> defaultEquipment = new List<EquipmentData>();
        [SerializeField] private List<CosmeticData> defaultCosmetics = new List<CosmeticData>();
        
        /// <summary>
        /// The attribute maps TrinketData assets to a list of string ids. GetDefaultTrinketDataIds
        /// returns those strings, not the assets.
        /// </summary>
        [SerializeField] [ScriptableObjectToGuidList("Default Trinkets", typeof(TrinketData))]
        private List<string> defaultTrinketDataIds = new List<string>();
        
        /// <summary>
        /// Each default emote is one CosmeticData id string, returned unchanged by its getter.
        /// </summary>
        [SerializeField] [ScriptableObjectToGuid(typeof(CosmeticData))]
        private string defaultVictoryEmote = "";
        
        [SerializeField] [ScriptableObjectToGuid(typeof(CosmeticData))]
        private string defaultDefeatEmote = "";
        
        [SerializeField] [ScriptableObjectToGuid(typeof(CosmeticData))]
        private string defaultEndTurnEmote = "";

        /// <summary>
        /// Returns the equipment list typed read-only, as the same instance.
        /// </summary>
        public IReadOnlyList<EquipmentData> GetDefaultEquipment() {
            return defaultEquipment;
        }
        
        public IReadOnlyList<CosmeticData> GetDefaultCosmetics() {
            return defaultCosmetics;
        }
        
        /// <summary>
        /// Returns id strings; callers that need the trinket assets must resolve the ids
        /// themselves.
        /// </summary>
        public IReadOnlyList<string> GetDefaultTrinketDataIds() {
            return defaultTrinketDataIds;
        }
        
        public string GetDefaultVictoryEmote() {
            return defaultVictoryEmote;
        }
        
        public string GetDefaultDefeatEmote() {
            return defaultDefeatEmote;
        }
        
        public string GetDefaultEndTurnEmote() {
            return defaultEndTurnEmote;
        }

        #region Stage Difficulty

        /// <summary>
        /// The challenge rating map reference and its limits are read through the expression-bodied
        /// members below.
        /// </summary>
        [SerializeField] private ChallengeRatingStageDifficultyMap challengeRatingStageDifficultyMap;

        /// <summary>
        /// No initializer, so the int holds 0 until the asset supplies a value.
        /// </summary>
        [SerializeField]
        private int maxChallengeRating;

        /// <summary>
        /// Defaults to 5 and is returned raw.
        /// </summary>
        [SerializeField]
        private int stageDifficultyMutatorTolerance = 5;

        /// <summary>
        /// This and the next two per-point rates default to 0.5, 0.1 and 0.1. Each is converted
        /// with ToFix when read.
        /// </summary>
        [SerializeField]
        private FixWrapper magicFindPerMutatorDifficultyPoint = new FixWrapper(0.5f);

        [SerializeField]
        private FixWrapper goldMultiplierPerMutatorDifficultyPoint = new FixWrapper(0.1f);

        [SerializeField]
        private FixWrapper xpMultiplierPerMutatorDifficultyPoint = new FixWrapper(0.1f);

        public ChallengeRatingStageDifficultyMap GetChallengeRatingStageDifficultyMap() => challengeRatingStageDifficultyMap;

        /// <summary>
        /// Exposed as a property rather than a Get method, returning the raw int.
        /// </summary>
        public int MaxChallengeRating => maxChallengeRating;

        public int GetStageDifficultyMutatorTolerance() => stageDifficultyMutatorTolerance;

        public Fix GetMagicFindPerMutatorDifficultyPoint() => magicFindPerMutatorDifficultyPoint.ToFix();

        public Fix GetGoldMultiplierPerMutatorDifficultyPoint() => goldMultiplierPerMutatorDifficultyPoint.ToFix();

        public Fix GetXPMultiplierPerMutatorDifficultyPoint() => xpMultiplierPerMutatorDifficultyPoint.ToFix();
        #endregion

        #region Respawn Orb
        /// <summary>
        /// An int multiplier, so it can only scale in whole steps. With the default of 2, a respawn
        /// HP percent of 25 would become 50, as the tooltip describes.
        /// </summary>
        [SerializeField]
        [Tooltip("The multiplier of RespawnHpPercent when friend activates respawn orb")]
        private int respawnHpPercentMultiplier = 2;
        
        public int GetRespawnHpPercentMultiplier() => respawnHpPercentMultiplier;
        #endregion

        #region Character Customization (EXPERIMENTAL)
   
        /// <summary>
        /// The default class reference used by the experimental customisation settings.
        /// </summary>
        [SerializeField][AssertNotNull]
        private CharacterClassData defaultCharacterClass;
        
        /// <summary>
        /// All three default tints start as FixColor3.Black.
        /// </summary>
        [SerializeField]
        private FixColor3 defaultCharacterBodyTint = FixColor3.Black;
        
        [SerializeField]
        private FixColor3 defaultCharacterPrimaryHairTint = FixColor3.Black;
        
        [SerializeField]
        private FixColor3 defaultCharacterSecondaryHairTint = FixColor3.Black;
        
        /// <summary>
        /// Two face decal lists: all available decals and the default selection. Both are returned
        /// typed as IReadOnlyList.
        /// </summary>
        [SerializeField]
        private List<CharacterFaceDecalData> allCharacterFaceDecals = new List<CharacterFaceDecalData>();
        
        [SerializeField]
        private List<CharacterFaceDecalData> defaultCharacterFaceDecals = new List<CharacterFaceDecalData>();
        
        /// <summary>
        /// The decal scale bounds are stored as Fix directly and default to 0.75 and 1.5. Their
        /// getters return them without conversion.
        /// </summary>
        [SerializeField]
        private Fix minCharacterFaceDecalScale = new Fix(0.75f);
        
        [SerializeField]
        private Fix maxCharacterFaceDecalScale = new Fix(1.5f);
        
        /// <summary>
        /// Each component is built with the float ToFix extension. The default minimum extents are
        /// (0, 0.35) and the maximum extents are (1, 0.5).
        /// </summary>
        [SerializeField]
        private FixVec2 minCharacterStandardFaceDecalExtents = new FixVec2(0f.ToFix(), 0.35f.ToFix());
        
        [SerializeField]
        private FixVec2 maxCharacterStandardFaceDecalExtents = new FixVec2(1f.ToFix(), 0.5f.ToFix());
        
        /// <summary>
        /// The eye separation bounds default to 0.25 and 0.45.
        /// </summary>
        [SerializeField]
        private Fix minCharacterEyesDecalSeparation = new Fix(0.25f);
        
        [SerializeField]
        private Fix maxCharacterEyesDecalSeparation = new Fix(0.45f);
        
        /// <summary>
        /// The eye Y bounds default to 0.35 and 0.5, the same range as the y components of the
        /// standard extents above.
        /// </summary>
        [SerializeField]
        private Fix minCharacterEyesDecalY = new Fix(0.35f);
        
        [SerializeField]
        private Fix maxCharacterEyesDecalY = new Fix(0.5f);
        
        /// <summary>
        /// Each customisation getter returns its field as stored. The class keeps no rule that a
        /// min is below its max.
        /// </summary>
        public CharacterClassData GetDefaultCharacterClassData() { return defaultCharacterClass; }
        public FixColor3 GetDefaultCharacterBodyTint() { return defaultCharacterBodyTint; }
        public FixColor3 GetDefaultCharacterPrimaryHairTint() { return defaultCharacterPrimaryHairTint; }
        public FixColor3 GetDefaultCharacterSecondaryHairTint() { return defaultCharacterSecondaryHairTint; }
        public IReadOnlyList<CharacterFaceDecalData> GetAllCharacterFaceDecals() { return allCharacterFaceDecals; }
        public IReadOnlyList<CharacterFaceDecalData> GetDefaultCharacterFaceDecals() { return defaultCharacterFaceDecals; }
        public Fix GetMinCharacterFaceDecalScale() { return minCharacterFaceDecalScale; }
        public Fix GetMaxCharacterFaceDecalScale() { return maxCharacterFaceDecalScale;  }
        public FixVec2 GetMinCharacterStandardFaceDecalExtents() { return minCharacterStandardFaceDecalExtents; }
        public FixVec2 GetMaxCharacterStandardFaceDecalExtents() { return maxCharacterStandardFaceDecalExtents; }
        public Fix GetMinCharacterEyesDecalSeparation() { return minCharacterEyesDecalSeparation; }
        public Fix GetMaxCharacterEyesDecalSeparation() { return maxCharacterEyesDecalSeparation; }
        public Fix GetMinCharacterEyesDecalY() { return minCharacterEyesDecalY; }
        public Fix GetMaxCharacterEyesDecalY() { return maxCharacterEyesDecalY; }
        #endregion

        #region Ranked

        /// <summary>
        /// The ranked difficulty settings below are plain ints read through properties.
        /// </summary>
        [SerializeField][AssertNotNull]
        private DifficultyData rankedDifficultyData;

        /// <summary>
        /// Defaults to a maximum level of 2200.
        /// </summary>
        [SerializeField]
        [Tooltip("Max ranked difficulty level")]
        private int maxRankedDifficultyLevel = 2200;
        
        /// <summary>
        /// Defaults to 1300, below the 2200 maximum.
        /// </summary>
        [SerializeField]
        [Tooltip("During a season transition, the level ranked difficulty is clamped to.")]
        private int seasonTransitionRankDifficultyLevelClamp = 1300;

        /// <summary>
        /// The int is a percent, so 80 means 80 percent rather than 0.8.
        /// </summary>
        [SerializeField]
        [Tooltip("Compounding Multiplier percent for ranked level difference penalty")]
        private int rankedDeltaReductionCompoundingMultiplier = 80;
            
        /// <summary>
        /// Also a percent, defaulting to 30.
        /// </summary>
        [SerializeField]
        [Tooltip("Flat Multiplier percent for ranked level difference bonus")]
        private int rankedDeltaGainFlatPercent = 30;
        
        /// <summary>
        /// The ranked properties return their fields unchanged.
        /// </summary>
        public DifficultyData RankedDifficultyData => rankedDifficultyData;
        public int MaxRankedDifficultyLevel => maxRankedDifficultyLevel;
        public int SeasonTransitionRankedDifficultyLevelClamp => seasonTransitionRankDifficultyLevelClamp;
        public int RankedDeltaReductionCompoundingMultiplier => rankedDeltaReductionCompoundingMultiplier;
        /// <summary>
        /// The property is named Multiplier but returns the percent field as stored, for example
        /// 30.
        /// </summary>
        public int RankedDeltaGainFlatMultiplier => rankedDeltaGainFlatPercent;
        #endregion

        #region Player Record Whitelist

        /// <summary>
        /// Whitelist reference, exposed by the property below.
        /// </summary>
        [SerializeField][AssertNotNull]
        private PlayerRecordWhitelistData playerRecordWhitelistData;

        public PlayerRecordWhitelistData PlayerRecordWhitelistData => playerRecordWhitelistData;
        
        #endregion

        #region Action Stack
        /// <summary>
        /// A cap on queued actions, defaulting to 1024 and exposed through MaxActionStackSize.
        /// </summary>
        [SerializeField]
        [Tooltip("Failsafe max size of the queued actions before an error is thrown (recursive cap). ")]
        private int maxActionStackSize = 1024;
        
        /// <summary>
        /// A plain state name string, not a localisation key, returned by NearDeathStateName.
        /// </summary>
        [Tooltip("Name of 'Near Death' State")] 
        [SerializeField] 
        private string nearDeathStateName = "NearDeath";
        
        /// <summary>
        /// Defaults to 3 turns.
        /// </summary>
        [SerializeField]
        [Tooltip("Number of turns before a new wave is forced even if enemies are still alive")]
        private int waveTurnThreshold = 3;
        
        public string NearDeathStateName => nearDeathStateName;
        public int MaxActionStackSize => maxActionStackSize;
        public int WaveTurnThreshold => waveTurnThreshold;

        /// <summary>
        /// Both notification fields hold localisation keys. Their properties return the keys
        /// unchanged.
        /// </summary>
        [Tooltip("Text of Recenter Player Notification State")]
        [SerializeField]
        [Localize(true)]
        private string recenterPlayerNotifText = "Msg_RecenterPlayerNotif";
        [Tooltip("Text of not in range notification")]
        [SerializeField]
        [Localize(true)]
        private string notInRangeNotifText = "Msg_NotInRangeNotif";
        
        /// <summary>
        /// Callers must localise these keys themselves.
        /// </summary>
        public string RecenterPlayerNotifTextKey => recenterPlayerNotifText;
        public string NotInRangeNotifTextKey => notInRangeNotifText;
        
        #endregion
        #region Setting Boundaries
        /// <summary>
        /// The int literal 10 is converted to Fix in the initializer.
        /// </summary>
        [Tooltip("Global Enemy bligth avoidance movement weight")]
        [SerializeField]
        private Fix globalBlightAvoidance = 10;
        /// <summary>
        /// This is a property despite the Get prefix, so callers read it without parentheses.
        /// </summary>
        public Fix GetGlobalBlightAvoidance => globalBlightAvoidance;
        #endregion

        #region Turn Pickup Data

        /// <summary>
        /// The Header attribute sits on this field, so the inspector section title appears above
        /// it. The field stores a PickupData id string.
        /// </summary>
        [SerializeField]
        [ScriptableObjectToGuid(typeof(PickupData))]
        [Header("Turn Pickup Data")]
        private string manaOrbPickupData = "";
        /// <summary>
        /// The three pickup vectors have two components each, defaulting to (0, 0), (3, 6) and (2,
        /// 5).
        /// </summary>
        [SerializeField]
        private FixVec2 pickupSpawnRange = new FixVec2(0, 0);
        [SerializeField]
        private FixVec2 pickupSearchRangePlayer = new FixVec2(3, 6);
        [SerializeField]
        private FixVec2 pickupSearchRangeCombatCenter = new FixVec2(2, 5);

        /// <summary>
        /// The property is named SpawnOrbPickupDataGuid but returns the manaOrbPickupData string.
        /// </summary>
        public string SpawnOrbPickupDataGuid => manaOrbPickupData;
        public FixVec2 PickupSpawnRange => pickupSpawnRange;
        public FixVec2 PickupSearchRangePlayer => pickupSearchRangePlayer;
        public FixVec2 PickupSearchRangeCombatCenter => pickupSearchRangeCombatCenter;
        #endregion

        #region push or pull
        /// <summary>
        /// Stored as Fix directly and defaults to 0.5.
        /// </summary>
        [Tooltip("Buffer radius used when moving units for pushOrPullActionNode")]
        [SerializeField]
        private Fix pushOrPullActionNodeBufferRadius = new Fix(0.5f);
        public Fix PushOrPullActionNodeBufferRadius => pushOrPullActionNodeBufferRadius;
        #endregion
        
        #region summoning
        /// <summary>
        /// Per the tooltip, this is added on top of collision radius. A unit with radius 1
        /// therefore needs 1.5 units of clearance at the default.
        /// </summary>
        [Tooltip("Buffer radius used when spawning units, this is in addition to their collision radius")]
        [SerializeField]
        private Fix spawnUnitBufferRadius = new Fix(0.5f);
        public Fix SpawnUnitBufferRadius => spawnUnitBufferRadius;
        #endregion
        
        
        /// <summary>
        /// A StatusEffectData id string with no initializer, exposed by BossPhaseStatusEffectId.
        /// </summary>
        [SerializeField]
        [ScriptableObjectToGuid(typeof(StatusEffectData))]
        private string bossPhaseStatusEffectId;
        public string BossPhaseStatusEffectId => bossPhaseStatusEffectId;
        
        /// <summary>
        /// The class and cosmetic set lists are both exposed typed as IReadOnlyList.
        /// </summary>
        [SerializeField]
        private List<CharacterClassData> allCharacterClassData = new List<CharacterClassData>();
        public IReadOnlyList<CharacterClassData> AllCharacterClassData => allCharacterClassData;

        [SerializeField]
        private List<CosmeticSetData> allCosmeticSets = new List<CosmeticSetData>();
        public IReadOnlyList<CosmeticSetData> AllCosmeticSets => allCosmeticSets;

        /// <summary>
        /// Defaults to 0 and is converted on each read.
        /// </summary>
        [SerializeField]
        private FixWrapper gamepadVirtualReticleSpeed = new FixWrapper(0);
        public Fix GamepadVirtualReticleSpeed => gamepadVirtualReticleSpeed.ToFix();

        /// <summary>
        /// Created inline, so DefaultAiMovementBehavior returns an object on a new asset.
        /// </summary>
        [SerializeField]
        private AIMovementBehavior defaultAIMovementBehavior = new AIMovementBehavior();
        public AIMovementBehavior DefaultAiMovementBehavior => defaultAIMovementBehavior;

        /// <summary>
        /// Set bonus list reference, returned as is.
        /// </summary>
        [SerializeField][AssertNotNull]
        private SetBonusListData setBonuses;
        public SetBonusListData SetBonuses => setBonuses;

        /// <summary>
        /// A StatusEffectData id string, returned unchanged.
        /// </summary>
        [SerializeField]
        [ScriptableObjectToGuid( typeof(StatusEffectData))]
        private string dynamicStatStatusEffectGuid;
        public string DynamicStatStatusEffectGuid => dynamicStatStatusEffectGuid;

        /// <summary>
        /// EquipmentData ids that IsGrinderEasterEgg checks against.
        /// </summary>
        [SerializeField]
        [ScriptableObjectToGuidList("grinderEasterEggItemGuid", typeof(EquipmentData))]
        private List<string> grinderEasterEggItemGuids = new List<string>();
        /// <summary>
        /// Exposed as a mutable List, so changes made through it also change what
        /// IsGrinderEasterEgg matches.
        /// </summary>
        public List<string> GrinderEasterEggItemGuids => grinderEasterEggItemGuids;

        /// <summary>
        /// Two separate ActionData id strings: one for the normal grinder and one for the easter
        /// egg case.
        /// </summary>
        [SerializeField]
        [ScriptableObjectToGuid("grinderActionDataGuid", typeof(ActionData))]
        private string grinderActionDataGuid = string.Empty;
        public string GrinderActionDataGuid => grinderActionDataGuid;

        [SerializeField] [ScriptableObjectToGuid("grinderEasterEggActionData", typeof(ActionData))]
        private string grinderEasterEggActionDataGuid = string.Empty;
        public string GrinderEasterEggActionDataGuid => grinderEasterEggActionDataGuid;

        /// <summary>
        /// Linear scan of grinderEasterEggItemGuids: cost grows with the list length, and an empty
        /// list always returns false.
        /// </summary>
        public bool IsGrinderEasterEgg(string guid) {
            foreach (string eggGuid in grinderEasterEggItemGuids) {
                // C# string equality is ordinal and case-sensitive, so ids must match exactly. A
                // null guid matches only a null entry.
                if (guid == eggGuid) {
                    return true;
                }
            }
            // Reached only when no entry matched. Duplicate entries do not change the result.
            return false;
        }
        
        #region Client-only properties

        /// <summary>
        /// Data meant only for the client is grouped under this region and the referenced
        /// ClientOnlyPropertiesData asset.
        /// </summary>
        [SerializeField] [Header("Client-only properties")]
        [AssertNotNull] private ClientOnlyPropertiesData clientOnlyPropertiesData;

        #region combat ending sequencing

        [Header("End Combat Sequencing")]
        [SerializeField]
        [Tooltip("End Combat Sequencing Delays")]
        private FixWrapper endCombatUIDisplayDelay = new FixWrapper(0);
        [SerializeField]
        [Tooltip("End Combat Sequencing Delays")]
        private FixWrapper endCombatRespawnPlayerDelay = new FixWrapper(0);
        [SerializeField]
        [Tooltip("End Combat Sequencing Delays")]
        private FixWrapper endCombatZoneDeletionDelay = new FixWrapper(0);
        [SerializeField]
        [Tooltip("End Combat Sequencing Delays")]
        private FixWrapper endCombatDefeatUIDelay = new FixWrapper(0);

        #endregion

        #region Combat Simulation

        [Header("Combat Simulated Prediction")]
        [SerializeField]
        [Tooltip("the max frequency in seconds a combat simulated event may run")]
        private int maxCombatSimulationFrequencyMs = 500;
        /// <summary>
        /// Defaults to true and is read through CombatSimulationIsEnabled.
        /// </summary>
        [SerializeField]
        [Tooltip("Whether combat simulation is enabled")]
        private bool combatSimulationIsEnabled = true;

        #endregion Combat Simulation
        
        /// <summary>
        /// Returns the client-only data reference as stored.
        /// </summary>
        public ClientOnlyPropertiesData GetClientOnlyPropertiesData() {
            return clientOnlyPropertiesData;
        }
        #endregion
    }
}
