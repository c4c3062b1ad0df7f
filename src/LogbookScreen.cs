/*
 * Runs the logbook screen. On initialization it records the local player's season XP, subscribes
 * to the open and run-end events, and marks the screen to close. Both events go through Show,
 * which rebuilds the player's collections from all equipment and ability data, initializes the
 * visual the first time and refreshes it afterwards, makes it visible and adds a gamepad UI layer.
 * The close callback hides the visual and removes that layer. At run end the end-of-run sequence
 * also plays, with the quests completed and the season XP before and after.
 */
using System.Collections.Generic;
using System.Linq;
using LansaLix.Ares;
using LansaLix.EcsEventSystem;
using LansaLix.SharedDataLoader;

namespace LansaLix
{
    /// <summary>
    /// The logbook, shown on its open event and hidden when closed. Its collection holds the game's
    /// vestiges, consumables and class abilities, each locked while the player does not meet its
    /// required records; at the end of a run it plays the end-of-run sequence.
    /// </summary>
    [ScreenName(ScreenName.Logbook)]
    public sealed class LogbookScreen : BaseScreen<LogbookScreenVisual, LogbookScreen.Components>
    {
        /// <summary>
        /// InitInternal takes these from the application state and world client; DeinitInternal
        /// sets only the world state back to null.
        /// </summary>
        public new sealed class Components : BaseScreen<LogbookScreenVisual, Components>.Components
        {
            public ClientAssetDB clientAssetDb;
            public AssetLibrary assetLibrary;
            public WorldEngine.IReadonly worldEngineRo;
            public WorldState.IReadonly worldStateRo;

            public override void InitInternal(ClientApplicationState appState, GameState gameState)
            {
                clientAssetDb = appState.ClientAssetDB;
                assetLibrary = appState.AssetLibrary;
                worldEngineRo = appState.WorldClient.GetWorldEngineRo();
                worldStateRo = appState.WorldClient.GetWorldStateRo();
            }

            public override void DeinitInternal()
            {
                worldStateRo = null;
            }
        }

        /// <summary>
        /// Set by the first Show, so that later shows refresh the collections instead of
        /// initializing the visual again.
        /// </summary>
        private bool isInitialized;
        /// <summary>
        /// Read once in InitializeInternal and passed at run end beside the current value.
        /// </summary>
        private int seasonXpBeforeRun;

        protected override SystemId EventSystemId => SystemId.LogbookScreen;

        protected override bool UseStandardUpdateWithVisual => true;

        public override ScreenName GetScreenName() => ScreenName.Logbook;

        public override string GetVisualResourceName() => LogbookScreenVisual.ResourceName;

        /// <summary>
        /// The logbook is there from the run's beginning: it keeps the season XP the player begins
        /// the run with.
        /// </summary>
        protected override void InitializeInternal(Components comps, IScreenOpenParams screenParams = null)
        {
            seasonXpBeforeRun = GetSeasonXp(comps);
            EventHandlers.Subscribe<EventOpenLogbookScreen>(comps.events, HandleEventOpenLogbookScreen);
            EventHandlers.Subscribe<EventOnRunEnd>(comps.events, HandleEventOnRunEnd);
            screenStateHelper.SetMustClose();
        }

        protected override void OnRegisterVisual(LogbookScreenVisual visual, Components comps)
        {
            // Hides the visual when there is one and adds the layer-removed event, matching the
            // layer-added event from Show.
            visual.OnCloseSelected = () => AddCallback(c =>
            {
                GetVisualSpecific()?.SetVisible(false);
                c.events.AddEvent(EventGamepadUILayerRemoved.Create());
            });
        }

        private void HandleEventOpenLogbookScreen(EventOpenLogbookScreen ev, bool wasQueued, Components comps)
        {
            Show(comps);
        }

        /// <summary>
        /// Quests completed in the run are those with rewards still to grant; the season XP goes
        /// from what the run began with to what the player has now.
        /// </summary>
        private void HandleEventOnRunEnd(EventOnRunEnd ev, bool wasQueued, Components comps)
        {
            // Show returns null when there is no visual, and the null-conditional call below then
            // skips the sequence.
            LogbookScreenVisual visual = Show(comps);
            var playerQuestsWrapper = new PlayerQuestsWrapper
            {
                numQuestsCompletedThisRun = comps.worldStateRo.GetQuestDBRo().GetPendingQuestRewards(comps.networkRo.LocalEntityHandleInWorld).Count,
            };
            // For example, 1200 read at initialization and 1500 now are passed as the before and
            // current pair.
            var playerSeasonWrapper = new PlayerSeasonWrapper { seasonXpBeforeRun = seasonXpBeforeRun, seasonXp = GetSeasonXp(comps) };
            visual?.PlayEndRunSequence(comps.worldStateRo.GetWorldGenerationDBRo().GetIsDailyChallenge(), playerSeasonWrapper, playerQuestsWrapper, new List<EquipmentData>());
        }

        private static int GetSeasonXp(Components comps)
        {
            // Season XP is read as a functional stat of the local player under a fixed stat key.
            return comps.worldStateRo.GetUnitCombatDBRo().GetFunctionalStat(comps.networkRo.LocalEntityHandleInWorld, "ggntvzpF");
        }

        private LogbookScreenVisual Show(Components comps)
        {
            // With no visual loaded, this returns before building collections or adding a UI
            // layer.
            LogbookScreenVisual visual = GetVisualSpecific();
            if (visual == null)
            {
                return null;
            }
            // Rebuilt on every show, so lock states follow the player's current records.
            PlayerCollectionsWrapper playerCollectionsWrapper = GetPlayerCollections(comps);
            if (isInitialized)
            {
                visual.RefreshCollections(playerCollectionsWrapper);
            }
            else
            {
                visual.Initialize(comps.networkRo.LocalEntityHandleInWorld, playerCollectionsWrapper, comps.assetLibrary.GetOrLoadGlobalGameData().AllCharacterClassData,
                    comps.clientAssetDb, comps.events.GetEventDB(), comps.localizationRo);
                isInitialized = true;
            }
            visual.SetVisible(true);
            // Each show adds a gamepad UI layer; the close callback removes one.
            comps.events.AddEvent(EventGamepadUILayerAdded.Create(GetScreenName()));
            return visual;
        }

        private static PlayerCollectionsWrapper GetPlayerCollections(Components comps)
        {
            var playerCollectionsWrapper = new PlayerCollectionsWrapper();
            foreach (EquipmentData equipmentData in comps.assetLibrary.GetDataList<EquipmentData>())
            {
                // An item is unlocked only when every required record condition holds; with no
                // conditions All returns true, so the item is unlocked.
                bool isLocked = !equipmentData.RequiredPlayerRecordConditions.All(condition =>
                    PlayerRecordQuerySystem.MakeConditionQuery(comps.networkRo.LocalEntityHandleInWorld, condition, comps.worldEngineRo, comps.worldStateRo, comps.assetLibrary));
                // Consumable equipment is listed as a potion; all other equipment is listed as a
                // vestige.
                if (equipmentData.CanConsume)
                {
                    playerCollectionsWrapper.consumableWrappers.Add(new PlayerCollectionsWrapper.ConsumableWrapper(equipmentData, PlayerCollectionsWrapper.ConsumableWrapper.ConsumableType.Potion) { isLocked = isLocked });
                }
                else
                {
                    playerCollectionsWrapper.vestigeWrappers.Add(new PlayerCollectionsWrapper.VestigeWrapper(equipmentData) { isLocked = isLocked });
                }
            }
            // An ascension is shown with the ability it ascends.
            IReadOnlyList<AbilityData> abilities = comps.assetLibrary.GetDataList<AbilityData>();
            // Every ability that appears in any ability's Ascensions list.
            HashSet<AbilityData> ascensions = abilities.SelectMany(ability => ability.Ascensions).ToHashSet();
            foreach (AbilityData abilityData in abilities)
            {
                // Skips abilities with no character class and those that are another's ascension;
                // if ability A lists B among its ascensions, only A is added.
                if (abilityData.CharacterClassType != CharacterClassType.A00_None && !ascensions.Contains(abilityData))
                {
                    playerCollectionsWrapper.abilityWrappers.Add(new PlayerCollectionsWrapper.AbilityWrapper(abilityData, comps.localizationRo));
                }
            }
            return playerCollectionsWrapper;
        }
    }
}
