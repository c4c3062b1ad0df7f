/*
 * A screen runs a run-details view that is loaded as its own scene and lets the party pick a
 * ranked difficulty tier. When the visual registers, close and rank-change callbacks are wired to
 * events, the visual is initialized and filled with the current tier, and a gamepad UI layer is
 * added. Party refreshes rebuild the tier data. Closing fades out, then unloads the scene,
 * destroys the screen and removes the gamepad layer. Rank choices run from a fixed starting tier
 * up to the highest tier the party qualifies for.
 */
using System.Collections.Generic;
using LansaLix.Ares;
using LansaLix.EcsEventSystem;
using LansaLix.Ares.SharedSOs;
using LansaLix.SharedDataLoader;

// LOGICAL DEPENDENCIES
// none

namespace LansaLix
{
    [ScreenName(ScreenName.RunDetails)]
    public sealed class RunDetailsScreen : BaseScreen<RunDetailsScreenVisual, RunDetailsScreen.Components>
    {
        public sealed class Components : BaseScreen<RunDetailsScreenVisual, RunDetailsScreen.Components>.Components
        {
            public WorldGenerationDB.IReadonly worldGenerationDbRo;
            public AssetLibrary assetLibrary;
            public ClientAssetDB clientAssetDb;
            public WorldClient worldClient;
            public PartySystem.State.IReadonly partySystemStateRo;
            public WorldState.IReadonly worldStateRo;
            public UnitCombatDB.IReadonly unitCombatDbRo;
            public IPlayerAccountSystemState playerAccountSystemState;

            public override void InitInternal(ClientApplicationState appState, GameState gameState)
            {
                worldGenerationDbRo = appState.WorldClient.GetWorldStateRo().GetWorldGenerationDBRo();
                assetLibrary = appState.AssetLibrary;
                clientAssetDb = appState.ClientAssetDB;
                worldClient = appState.WorldClient;
                partySystemStateRo = appState.GetPartyRo();
                worldStateRo = worldClient.GetWorldStateRo();
                unitCombatDbRo = worldStateRo.GetUnitCombatDBRo();
                playerAccountSystemState = appState.PlayerAccount;
            }

            /// <summary>
            /// Only the world-derived views are cleared, and the other references stay set after
            /// deinit.
            /// </summary>
            public override void DeinitInternal()
            {
                worldGenerationDbRo = null;
                worldStateRo = null;
                unitCombatDbRo = null;
            }
        }

        protected override SystemId EventSystemId => SystemId.RunDetailsScreen;

        public override ScreenName GetScreenName()
        {
            return ScreenName.RunDetails;
        }

        public override string GetVisualSceneToLoad()
        {
            return "RunDetails";
        }

        public override string GetVisualResourceName()
        {
            return "RunDetailsScreenVisual";
        }

        /// <summary>
        /// Interactions are blocked for exactly as long as the screen is open.
        /// </summary>
        public override bool DoesBlockInteractions()
        {
            return IsOpen();
        }

        protected override void InitializeInternal(Components comps, IScreenOpenParams screenParams = null)
        {
            screenStateHelper.CheckCloseScreen();
            EventHandlers.Subscribe<EventCloseRunDetailsScreen>(comps.events, HandleEventCloseRunDetailsScreen);
            EventHandlers.Subscribe<EventPartyRefreshed>(comps.events, HandleEventPartyRefreshed);
        }

        protected override void OnRegisterVisual(RunDetailsScreenVisual visual, Components comps)
        {
            // Close adds its event directly, while a rank change is deferred through AddCallback
            // with the screen's components.
            visual.OnCloseSelected = () =>
            {
                comps.events.AddEvent(EventCloseRunDetailsScreen.Create());
            };
            visual.OnRankChoiceChanged = (int rankChoice) =>
            {
                AddCallback((comps) =>
                {
                    comps.events.AddEvent(EventPartyRankSet.Create(rankChoice));
                });
            };
            // The visual must be initialized before RefreshVisuals sets the ranked run and choices
            // on it.
            visual.Initialize(comps.networkRo.LocalEntityHandleInWorld, comps.clientAssetDb, comps.events.GetEventDB(), comps.localizationRo);
            
            RefreshVisuals(visual, comps);

            AddCallback((comps) =>
            {
                comps.events.AddEvent(EventGamepadUILayerAdded.Create(GetScreenName()));
            });
        }

        protected override bool UseStandardUpdateWithVisual => true;

        private void RefreshVisuals(RunDetailsScreenVisual visual, Components comps)
        {
            // The list comes from a pool and goes back to it when the using block ends, so it is
            // only valid inside this block.
            using (GenericPools.GetList<DifficultyTierData>(out var rankChoices))
            {
                GetRankChoiceOptions(comps, rankChoices);
                
                var partyDifficultyLevel = DifficultyHelper.CalculateTeamRunDifficultyLevel(comps.partySystemStateRo.PartyId, comps.partySystemStateRo.GetNumPartyMembers(), comps.partySystemStateRo.RankedModeDifficultyLevelOverride, comps.worldStateRo, comps.assetLibrary);
                var currentRankTier = DifficultyHelper.GetDifficultyTierData(comps.assetLibrary.GetOrLoadGlobalGameData(), partyDifficultyLevel, out var _);
                // The choices are collected in ascending tier order, so the last one is the
                // highest choosable tier. When there are no choices, the current tier serves as
                // the highest.
                visual.SetRankedRun(comps.networkRo.LocalEntityHandleInWorld, currentRankTier, rankChoices.Count > 0 ? rankChoices[rankChoices.Count - 1] : currentRankTier, comps.worldStateRo, comps.assetLibrary);

                // Leadership is checked for the local player's id together with the current
                // character id, and the result goes to the visual with the choices.
                var mainPlayerIsPartyLeader = comps.partySystemStateRo.IsPartyLeader(comps.playerAccountSystemState.PlayerId, comps.playerAccountSystemState.CurrentCharacterId);
                visual.SetRankChoiceOptions(rankChoices, currentRankTier.TierNumber, mainPlayerIsPartyLeader);
            }
        }

        private void HandleEventPartyRefreshed(EventPartyRefreshed ev, bool wasQueued, Components comps)
        {
            var visual = GetVisualSpecific();
            if (visual == null)
            {
                // Happens when you click out of this screen.
                return;
            }

            RefreshVisuals(visual, comps);
        }

        private void HandleEventCloseRunDetailsScreen(EventCloseRunDetailsScreen ev, bool wasQueued, Components comps)
        {
            comps.events.AddEvent(EventUnhoverUI.Create());
            // Unhovering comes before the fade. The scene unload, screen destroy and gamepad layer
            // removal run in the callback once the fade transition finishes.
            DoFadeTransitionToCloseScreen(comps, 
            (comps) =>
            {
                comps.events.AddEvent(EventUnloadScene.Create(GetVisualSceneToLoad()));
                comps.events.AddEvent(EventScreenDestroy.Create(GetScreenName()));
                comps.events.AddEvent(EventGamepadUILayerRemoved.Create());
            });
        }

        private void GetRankChoiceOptions(Components comps, List<DifficultyTierData> results)
        {
            var unitCombatDbRo = comps.unitCombatDbRo;
            var globalGameData = comps.assetLibrary.GetOrLoadGlobalGameData();
            var rankTierDataList = globalGameData.RankedDifficultyData.DifficultyLevelData;
            int rankStartTierLevel;
            // A starting tier that is not found falls back to tier 0, which offers every tier up
            // to the party maximum.
            if(!DifficultyHelper.TryGetTierLevelByGuid(globalGameData, "VWfNmM1H", out rankStartTierLevel))
            {
                rankStartTierLevel = 0;
            }
            var maxTierLevel = DifficultyHelper.GetMaxPartyTierLevel(comps.networkRo.LocalEntityHandleInWorld,
                                                                     unitCombatDbRo,
                                                                     comps.assetLibrary.GetOrLoadGlobalGameData(),
                                                                     comps.partySystemStateRo.Members);
            // The range includes both ends, and indices outside the tier list are skipped. For
            // example, with start 2, max 4 and 4 tiers, indices 2 and 3 are added and 4 is
            // dropped. When max is below start the list stays empty.
            for (int i = rankStartTierLevel; i <= maxTierLevel; i++)
            {
                if (i >= 0 && i < rankTierDataList.Count)
                {
                    results.Add(rankTierDataList[i]);
                }
            }
        }        
    }
}
