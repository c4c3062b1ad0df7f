using System.Collections.Generic;
using LansaLix.Ares.SharedSOs.WorldGen;
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    public sealed class RunConfigurationData : BaseData
    {
        public int NumBooksPerRun => numBooksPerRun;
        [SerializeField]
        private int numBooksPerRun;

        public int NumBooksPerChoice => numBooksPerChoice;
        [SerializeField]
        private int numBooksPerChoice;

        /// <summary>
        /// Whether or not to show an interstitial at the point in which the player is sent to the true villain.
        /// </summary>
        public bool InterstitialBeforeVillain => interstitialBeforeVillain;
        [SerializeField] private bool interstitialBeforeVillain;

        /// <summary>
        /// The stage at which the player will start
        /// </summary>
        public Stage InitialStage => initialStage;
        [SerializeField, AssertNotNull]
        private Stage initialStage;

        /// <summary>
        /// This returns the live serialized list, so any mutation by a caller changes the asset
        /// data for everyone who reads it.
        /// </summary>
        public List<VillainData> AvailableVillains => availableVillains;
        [SerializeField]
        private List<VillainData> availableVillains = new List<VillainData>();

        public List<StageBookData> AvailableBooks => availableBooks;
        [SerializeField]
        private List<StageBookData> availableBooks = new List<StageBookData>();

        /// <summary>
        /// This is exposed read-only, unlike AvailableBooks, so callers cannot add overrides at
        /// runtime.
        /// </summary>
        public IReadOnlyList<BookOverride> BookOverrides => bookOverrides;
        [SerializeField]
        private List<BookOverride> bookOverrides = new List<BookOverride>();

        /// <summary>
        /// Books that are in the <see cref="AvailableBooks"/> list, but that should not been presented to the player as a selection option during the first book selection after initial stage completion (5-1)
        /// </summary>
        public IReadOnlyList<StageBookData> BooksUnavailableInFirstSelection => booksUnavailableInFirstSelection;
        [SerializeField]
        private List<StageBookData> booksUnavailableInFirstSelection = new List<StageBookData>();

        /// <summary>
        /// Should this run randomize the villain and run quests in a semi-boss switcheroo
        /// </summary>
        public bool RandomizeVillainAndRunQuest => randomizeVillainAndRunQuest;
        [SerializeField]
        private bool randomizeVillainAndRunQuest;

        /// <summary>
        /// List of mutators to present to the player when choosing a book
        /// </summary>
        public StageMutatorListData AvailableBookMutators => availableBookMutators;
        [SerializeField, AssertNotNull]
        private StageMutatorListData availableBookMutators;

        /// <summary>
        /// Fallback in case there was no entry found for the tier in <see cref="DifficultyScalingData"/>
        /// </summary>
        public StageGenerationDifficultyScalingData DifficultyScalingDataFallback => difficultyScalingDataFallback;
        [SerializeField]
        private StageGenerationDifficultyScalingData difficultyScalingDataFallback = new StageGenerationDifficultyScalingData();

        public List<StageGenerationDifficultyScalingData> DifficultyScalingData => difficultyScalingData;
        [SerializeField]
        private List<StageGenerationDifficultyScalingData> difficultyScalingData = new List<StageGenerationDifficultyScalingData>();
        
        public InteractableData TrueVillainVoteInteractable => trueVillainVoteInteractable;
        [SerializeField]
        private InteractableData trueVillainVoteInteractable;

        public Stage TrueVillainStage => trueVillainStage;
        [SerializeField]
        private Stage trueVillainStage;
        
        /// <summary>
        /// Finds the difficulty scaling data for a specific tier. If there is no entry in the collection, the fallback is used
        /// </summary>
        public StageGenerationDifficultyScalingData GetDifficultyScalingDataForTier(int tier)
        {
            // This is a linear scan over the authored list. It makes no assumption about ordering
            // or about tiers being contiguous, so tiers 1, 3 and 7 are valid with nothing in
            // between.
            foreach (StageGenerationDifficultyScalingData potentialDifficultyScalingData in difficultyScalingData)
            {
                if (potentialDifficultyScalingData.Tier == tier)
                {
                    return potentialDifficultyScalingData;
                }
            }
            
            // When no entry's tier matches, the shared fallback is returned, so this method never
            // returns null as long as the fallback is set. If two entries share a tier, the first
            // one in list order wins and the later one is never used.
            return difficultyScalingDataFallback;
        }

        /// <summary>
        /// This returns true if the GUID matches the interstitial stage of any tier or of the
        /// fallback. It does not check which tier the run is currently on.
        /// </summary>
        public bool IsStageInterstitialStage(string stageGuid)
        {
            foreach (StageGenerationDifficultyScalingData stageGenerationDifficultyScalingData in difficultyScalingData)
            {
                if (stageGenerationDifficultyScalingData.InterstitialStage.Guid == stageGuid)
                {
                    return true;
                }
            }

            // The fallback is checked last, so an interstitial that is only configured on the
            // fallback is still recognised. An InterstitialStage that is null here or in any tier
            // entry throws, even though the field carries AssertNotNull.
            return difficultyScalingDataFallback.InterstitialStage.Guid == stageGuid;
        }
    }

    /// <summary>
    /// This pairs a book with the status effect named as unlocking it. Both fields are required.
    /// </summary>
    [System.Serializable]
    public sealed class BookOverride
    {
        public StatusEffectData UnlockedByStatusEffect => unlockedByStatusEffect;
        [SerializeField, AssertNotNull]
        private StatusEffectData unlockedByStatusEffect;
        public StageBookData Book => book;
        [SerializeField, AssertNotNull] 
        private StageBookData book;
    }

    /// <summary>
    /// This holds the per-tier generation settings. Tier is the key used by
    /// GetDifficultyScalingDataForTier, so each tier value should appear only once.
    /// </summary>
    [System.Serializable]
    public sealed class StageGenerationDifficultyScalingData
    {
        public int Tier => tier;
        [SerializeField]
        private int tier;
        
        public StageCommandSet StageCommandSet => stageCommandSet;
        [AssertNotNull]
        [SerializeField]
        private StageCommandSet stageCommandSet;
        
        public BlightData BlightData => blightData;
        [SerializeField, AssertNotNull]
        private BlightData blightData;

        public LootFilterData LootFilterData => lootFilterData;
        [SerializeField]
        [AssertNotNull]
        private LootFilterData lootFilterData;

        public CombatEncounterRewardPoolData EncounterRewardPoolData => encounterRewardPoolData;
        [SerializeField]
        [AssertNotNull]
        private CombatEncounterRewardPoolData encounterRewardPoolData;
        
        public CombatEncounterRewardConfigurationData EncounterRewardConfigurationData => encounterRewardConfigurationData;
        [SerializeField]
        [AssertNotNull]
        private CombatEncounterRewardConfigurationData encounterRewardConfigurationData;
        
        public CombatEncounterRandomUnitSpawnData EncounterRandomUnitSpawnData => encounterRandomUnitSpawnData;
        [SerializeField]
        [AssertNotNull]
        private CombatEncounterRandomUnitSpawnData encounterRandomUnitSpawnData;

        public Stage InterstitialStage => interstitialStage;
        [SerializeField]
        [AssertNotNull]
        private Stage interstitialStage;

        public IReadOnlyList<StatusEffectStackPair> StatusEffectsToApplyToEnemies => statusEffectsToApplyToEnemies;
        [SerializeField]
        private List<StatusEffectStackPair> statusEffectsToApplyToEnemies = new List<StatusEffectStackPair>();

        public IReadOnlyList<SocketContentSet> AdditionalSocketContentSets => additionalSocketContentSets;
        [SerializeField]
        private List<SocketContentSet> additionalSocketContentSets = new List<SocketContentSet>();

        public StageMutatorData FirstRunMutator => firstRunMutator;
        
        /// <summary>
        /// This is left null by default and has no AssertNotNull, so callers must treat a missing
        /// first-run mutator as a normal case.
        /// </summary>
        [SerializeField]
        private StageMutatorData firstRunMutator = null;
    }
}
