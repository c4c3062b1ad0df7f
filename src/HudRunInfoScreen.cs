/*
 * Fills the HUD's run information from the world state on each update. UpdateInternalWithVisual
 * gathers the local player, the world generation data, the difficulty tier, the daily challenge
 * score, the villain, both mutator lists and the player's run-persistent status effects, then
 * folds them all into one hash. When the hash matches the last one and the visual is visible, the
 * update ends there. Otherwise the visual is shown and every part is set again. The three lists
 * are fields reused across updates, and each is cleared before it is refilled.
 */
using System.Collections.Generic;
using LansaLix.Ares;
using LansaLix.Ares.SharedSOs;
using LansaLix.Ares.WorldHandle;
using LansaLix.EcsEventSystem;
using LansaLix.SharedDataLoader;

namespace LansaLix
{
    /// <summary>
    /// The run's information on the HUD: the stage's mutators, the daily challenge's mutators and
    /// score, the villain, the ranked tier and the player's run-long effects. It fills them from the
    /// world state as it updates, again each time they change.
    /// </summary>
    [ScreenName(ScreenName.HudRunInfo)]
    public sealed class HudRunInfoScreen : BaseScreen<HudRunInfoScreenVisual, HudRunInfoScreen.Components>
    {
        /// <summary>
        /// InitInternal takes these from the application state; DeinitInternal sets only the world
        /// state back to null.
        /// </summary>
        public new sealed class Components : BaseScreen<HudRunInfoScreenVisual, Components>.Components
        {
            public ClientAssetDB clientAssetDb;
            public AssetLibrary assetLibrary;
            public WorldState worldState;
            public PartySystem.State.IReadonly partyRo;

            public override void InitInternal(ClientApplicationState appState, GameState gameState)
            {
                clientAssetDb = appState.ClientAssetDB;
                assetLibrary = appState.AssetLibrary;
                worldState = appState.WorldClient.GetWorldState();
                partyRo = appState.GetPartyRo();
            }

            public override void DeinitInternal()
            {
                worldState = null;
            }
        }

        /// <summary>
        /// Filled by FindStageMutators, which clears it first, so it never carries entries over
        /// from an earlier update.
        /// </summary>
        private readonly List<StageMutatorData> stageMutators = new List<StageMutatorData>();
        private readonly List<StageMutatorData> dailyChallengeMutators = new List<StageMutatorData>();
        /// <summary>
        /// Handed to SetCombinerStatusEffects; this screen fills only the data half of each pair
        /// and leaves the handle at its default.
        /// </summary>
        private readonly List<(Handle<StatusEffect>, StatusEffectData)> runPersistentEffects = new List<(Handle<StatusEffect>, StatusEffectData)>();
        /// <summary>
        /// Compared with each new hash so that an unchanged visible panel is not set again.
        /// </summary>
        private int lastHash;

        protected override SystemId EventSystemId => SystemId.HudRunInfoScreen;

        public override ScreenName GetScreenName() => ScreenName.HudRunInfo;

        public override string GetVisualResourceName() => HudRunInfoScreenVisual.ResourceName;

        protected override void InitializeInternal(Components comps, IScreenOpenParams screenParams = null)
        {
            screenStateHelper.CheckCloseScreen();
        }

        protected override void OnRegisterVisual(HudRunInfoScreenVisual visual, Components comps)
        {
            // Leaving any element queues a callback that adds an unhover event through the
            // callback's own components.
            visual.OnElementUnhovered = () => AddCallback(c => c.events.AddEvent(EventUnhoverUI.Create()));
            visual.Initialize(comps.clientAssetDb, comps.events.GetEventDB());
        }

        protected override void UpdateInternalWithVisual(HudRunInfoScreenVisual visual, Components comps)
        {
            // Nothing below runs unless the base class's standard visual update returns true.
            if (!StandardUpdateWithVisual(visual, comps))
            {
                return;
            }

            EntityHandle player = comps.networkRo.LocalEntityHandleInWorld;
            WorldGenerationDB.IReadonly worldGenerationDbRo = comps.worldState.GetWorldGenerationDBRo();
            GlobalGameData globalGameData = comps.assetLibrary.GetOrLoadGlobalGameData();
            bool isHub = WorldGenerationHelper.IsCurrentWorldHub(worldGenerationDbRo);
            bool isRankedRun = worldGenerationDbRo.GetIsRankedRun();
            bool isDailyChallenge = worldGenerationDbRo.GetIsDailyChallenge();
            // In the hub the rank shown is the one the party would play at.
            int difficultyLevel = isHub
                ? DifficultyHelper.CalculateTeamRunDifficultyLevel(comps.partyRo.PartyId, comps.partyRo.GetNumPartyMembers(), comps.partyRo.RankedModeDifficultyLevelOverride, comps.worldState, comps.assetLibrary)
                : worldGenerationDbRo.GetRunDifficultyLevel();
            // The tier is looked up from the level alone; the second result is ignored.
            DifficultyTierData tier = DifficultyHelper.GetDifficultyTierData(globalGameData, difficultyLevel, out _);
            // Outside a daily challenge the score stays 0 and is never set on the visual.
            int dailyChallengeScore = isDailyChallenge ? DailyChallengeHelper.CalculateDailyChallengeScore(player, comps.worldState, comps.assetLibrary) : 0;
            // With no villain data found, villainData stays null: it hashes as an empty string and
            // is not set on the visual.
            comps.assetLibrary.TryGetData(worldGenerationDbRo.GetVillainGuid(), out VillainData villainData, false);
            FindStageMutators(worldGenerationDbRo.GetStageMutatorsGuids(), comps.assetLibrary, stageMutators);
            // Outside a daily challenge an empty list is passed, which clears the daily list
            // rather than keeping old entries.
            FindStageMutators(isDailyChallenge ? worldGenerationDbRo.GetDailyChallengeMutatorGuids() : new List<string>(), comps.assetLibrary, dailyChallengeMutators);
            runPersistentEffects.Clear();
            // Only effects whose data loads and is marked run-persistent are kept; all others are
            // skipped.
            foreach (StatusEffectState.IReadOnly effect in comps.worldState.GetStatusEffectDBRo().GetStatusEffects(player))
            {
                if (comps.assetLibrary.TryGetData(effect.StatusDataId, out StatusEffectData statusEffectData, false) && statusEffectData.IsRunPersistent)
                {
                    runPersistentEffects.Add((default, statusEffectData));
                }
            }

            // Every value the visual shows goes into the hash, so a change to any of them forces a
            // full refill.
            var hash = new VerifyHash();
            hash.Advance(player.GetHashCode());
            hash.Advance(isHub);
            hash.Advance(isRankedRun);
            hash.Advance(difficultyLevel);
            hash.Advance(tier.Guid);
            hash.Advance(dailyChallengeScore);
            hash.Advance(villainData?.Guid ?? string.Empty);
            stageMutators.ForEach(mutator => hash.Advance(mutator.Guid));
            // The -1 marks where the stage mutators end. Stage [A] with daily [B] hashes A, -1, B,
            // while stage [A, B] with no daily hashes A, B, -1, so moving a mutator from one list
            // to the other still changes the hash.
            hash.Advance(-1);
            dailyChallengeMutators.ForEach(mutator => hash.Advance(mutator.Guid));
            runPersistentEffects.ForEach(effect => hash.Advance(effect.Item2.Guid));
            // A hidden visual is refilled even when the hash has not changed.
            if (hash.hash == lastHash && visual.IsVisible())
            {
                return;
            }
            lastHash = hash.hash;

            // Showing the visual clears it, so everything is set again.
            visual.SetVisible(true);
            stageMutators.ForEach(mutator => visual.SetStageMutatorData(player, mutator));
            dailyChallengeMutators.ForEach(mutator => visual.SetDailyChallengeMutatorData(player, mutator));
            if (isDailyChallenge)
            {
                visual.SetDailyChallengeScore(dailyChallengeScore);
            }
            if (villainData != null)
            {
                visual.SetVillainData(villainData, player);
            }
            visual.SetDifficultyTierData(tier, difficultyLevel, DifficultyHelper.GetMaxDifficultyLevel(globalGameData), isRankedRun, isHub, isHub);
            visual.SetCombinerStatusEffects(runPersistentEffects, player);
        }

        /// <summary>
        /// Clears results, then adds in order the mutator data of each GUID that resolves; GUIDs
        /// that fail to load are skipped, so results can be shorter than guids.
        /// </summary>
        private static void FindStageMutators(IReadOnlyList<string> guids, AssetLibrary assetLibrary, List<StageMutatorData> results)
        {
            results.Clear();
            foreach (string guid in guids)
            {
                if (assetLibrary.TryGetData(guid, out StageMutatorData stageMutatorData))
                {
                    results.Add(stageMutatorData);
                }
            }
        }
    }
}
