using System.Linq;
using FixedPointy;
using LansaLix;
using LansaLix.Ares;
using LansaLix.Ares.Networking;
using LansaLix.SharedDataLoader;
using Xunit;

namespace Ares.Tests
{
    /// <summary>
    /// A saved character loaded into a world, saved part by part to the backend stand-in, and read
    /// back. The backend store is shared, so these share its collection.
    /// </summary>
    [Collection("ReplayHelper")]
    public class PlayerSaveTests
    {
        /// <summary>
        /// Each test gets its own world and engine. Only the backend store is shared across the
        /// collection.
        /// </summary>
        private readonly AssetLibrary library = WorldServerTests.Library();
        private readonly WorldEngine engine = new WorldEngine();
        private readonly WorldState world = new WorldState();
        private readonly WorldStateChanges changes = new WorldStateChanges();

        public PlayerSaveTests()
        {
            engine.BindAssetLibrary(library);
        }

        private EntityHandle SpawnPlayer()
        {
            engine.ResolveWorldCommand(new WorldCommandSpawnUnit(FixVec2.Zero, FixVec2.Zero, Fix.Zero, Team.Player, false, "plrUnit1", false, false, null, null, -1, false, false, false), world, changes);
            // The spawned unit's handle is taken from the latest entity-added change.
            changes.TryGetMostRecentWorldStateChangeOfType(out WorldStateChangeEntityAdded added);
            return added.EntityHandle;
        }

        private EntityHandle LoadPlayer(PlayerDataWrapper playerData, CharacterSheetWrapper characterSheet)
        {
            EntityHandle unit = SpawnPlayer();
            // saveComponentsNone is passed through; every loaded part still comes from the
            // wrappers given.
            LoadCharacterHelper.LoadCharacter(unit, playerData, characterSheet, SaveComponentHelper.saveComponentsNone, engine, world, library, changes);
            return unit;
        }

        private string[] SavedParts(string playerId) => BackendStore.SavedParts.Where(saved => saved.playerId == playerId).Select(saved => saved.part).ToArray();

        /// <summary>
        /// Blocks on the save task and returns whether it counted as done.
        /// </summary>
        private bool Save(PlayerSaveEntry entry) => CreatePlayerSaveDataHelper.SaveCharacterSheet(entry, new BackendPlayerService(null), world, library).Result;

        [Fact]
        public void LoadingACharacterPutsItsClassInventoryAndStatsIntoTheWorld()
        {
            var (playerData, characterSheet) = WorldServerTests.SavedPlayer("ps-load");

            EntityHandle unit = LoadPlayer(playerData, characterSheet);

            UnitCombatDB units = world.GetUnitCombatDB();
            Assert.True(world.GetCharacterClassDBRo().TryGetCharacterClassDataId(unit, out string classId));
            Assert.Equal("clsWar01", classId);
            Assert.Equal(("ps-load", "Ada"), (units.GetPlayerId(unit), units.GetDisplayName(unit)));
            // the character's stat, the player's rank, and the XP modifier a save without it starts at
            Assert.Equal((7, 250, 1000), (units.GetFunctionalStat(unit, "sqThf2PJ"), units.GetFunctionalStat(unit, "rnkDif01"), units.GetFunctionalStat(unit, "zhfm1nvz")));
            InventoryDB inventory = world.GetInventoryDB();
            var slot = Assert.Single(inventory.GetInventoryStates(unit));
            EntityHandle item = inventory.GetItemEntityHandle(unit, slot);
            Assert.Equal(("itmPlai1", 2, new InventoryLocation(InventoryLocationType.Paperdoll, 2)),
                (world.GetPlainItemDBRo().GetItemDataId(item), inventory.GetStackCount(unit, slot), inventory.GetInventoryLocation(unit, slot)));
            // Loading also enables saving for this unit, carrying its hashes.
            Assert.Contains(changes.WorldStateChangesListRo, change => change is WorldStateChangePlayerSaveEnable enable && enable.saveHashes.GetPlayerEntHandle() == unit);
        }

        [Theory]
        [InlineData("stgLate1", true)]
        [InlineData(WorldGenerationHelper.HubStageGuid, false)]
        public void SavedEquipmentIsKeptInARunsStageAndRemovedInTheHub(string stageGuid, bool kept)
        {
            var (playerData, characterSheet) = WorldServerTests.SavedPlayer("ps-gear");
            var vest = new InventoryItem { location = new InventoryLocation(InventoryLocationType.Paperdoll, 0), stackCount = 1 };
            vest.equipmentWrapper.equipments = new[] { new Equipment("vest0001", 1, new EquipmentRolls(), new EquipmentDynamicStats()) };
            characterSheet.inventoryJson = JsonSerializerShared.Serialize(new InventoryWrapper { inventoryItems = new[] { vest } }, false);
            // The stage guid decides whether saved equipment survives loading: in the hub it is
            // removed.
            world.GetWorldGenerationDB().SetStageGuid(stageGuid);

            EntityHandle unit = LoadPlayer(playerData, characterSheet);

            Assert.Equal(kept, world.GetInventoryDB().GetInventoryStates(unit).Any());
        }

        [Fact]
        public void ASeasonRewardSavedTwiceIsLoadedOnce()
        {
            var (playerData, characterSheet) = WorldServerTests.SavedPlayer("ps-season");
            var pending = new LansaLix.Ares.Networking.PendingSeasonReward("season01", "reward01");
            playerData.seasonsJson = JsonSerializerShared.Serialize(new SeasonsWrapper(3, new Season
            {
                currentSeasonGuid = "season01",
                pendingSeasonRewards = new[] { pending, pending },
                claimedSeasonRewards = new[] { new LansaLix.Ares.Networking.ClaimedSeasonReward("reward00"), new LansaLix.Ares.Networking.ClaimedSeasonReward("reward00") },
            }), false);

            EntityHandle unit = LoadPlayer(playerData, characterSheet);

            Assert.Equal("reward01", Assert.Single(world.GetSeasonDBRo().GetPendingSeasonRewards(unit)).GetSeasonRewardDataGuid());
            Assert.Equal("reward00", Assert.Single(world.GetSeasonDBRo().GetClaimedSeasonRewards(unit)).GetSeasonRewardDataGuid());
        }

        [Fact]
        public void RecordSetsAreSavedWithTheCharacterOrThePlayerAsTheManifestScopesThem()
        {
            var (playerData, characterSheet) = WorldServerTests.SavedPlayer("ps-records");
            string RecordsJson(short setId) => JsonSerializerShared.Serialize(new RecordsWrapper(3, 0, new[] { new RecordVariableSet
            {
                // Each set carries MAX_BYTES_PER_SET zero bytes of boolean data.
                setId = setId, setDataType = PlayerRecordVariableDataType.Bool, base64EncodedData = System.Convert.ToBase64String(new byte[PlayerRecordManifestData.MAX_BYTES_PER_SET]),
            } }, new RolledDialogueEvents(), false), false);
            // Set 1 is stored with the character and set 17 with the player. Saving puts each one
            // back under the scope the manifest gives it.
            characterSheet.recordsJson = RecordsJson(1);
            playerData.recordsJson = RecordsJson(17);

            EntityHandle unit = LoadPlayer(playerData, characterSheet);

            Assert.True(CreatePlayerSaveDataHelper.TryCreateCharacterRecordSaveData(unit, world, library, out RecordsWrapper characterRecords));
            Assert.True(CreatePlayerSaveDataHelper.TryCreatePlayerRecordSaveData(unit, world, library, out RecordsWrapper playerRecords));
            Assert.Equal(new short[] { 1 }, characterRecords.variableSets.Select(set => set.setId));
            Assert.Equal(new short[] { 17 }, playerRecords.variableSets.Select(set => set.setId));
        }

        [Fact]
        public void ASaveSendsOnlyThePartsThatChangedAndASecondSaveSendsNone()
        {
            WorldServerTests.AddPlayerToBackend("ps-save");
            PlayerDataWrapper playerData = BackendStore.PlayerData["ps-save"];
            EntityHandle unit = LoadPlayer(playerData, BackendStore.CharacterSheets[("ps-save", "ps-save-c")]);
            // The hashes are taken after loading, so only changes made after this point count as
            // changed.
            var entry = new PlayerSaveEntry("ps-save", "ps-save-c", PlayerSaveHashes.CreateAndInitialize(unit, world, library));

            StatHelper.ModifyStatAbsolute(unit, "sqThf2PJ", 9, GameplayChangeContext.Initialization, engine, world, library, changes);
            world.GetUnitCombatDB().AddFirstTimeLoot(unit, "loot0001");
            Assert.True(Save(entry));
            string[] firstSave = SavedParts("ps-save");
            // Nothing changed since the first save, so the second one must add no parts to the
            // store.
            Assert.True(Save(entry));

            // Only the stat and loot parts differ from their initial hashes, and they are sent in
            // this order.
            Assert.Equal(new[] { "SaveCharacterStats", "SaveLoot" }, firstSave);
            Assert.Equal(firstSave, SavedParts("ps-save"));

            // the character as saved loads back into another unit
            EntityHandle loaded = LoadPlayer(playerData, BackendStore.CharacterSheets[("ps-save", "ps-save-c")]);
            Assert.Equal(9, world.GetUnitCombatDB().GetFunctionalStat(loaded, "sqThf2PJ"));
            Assert.Equal(new[] { "loot0001" }, world.GetUnitCombatDB().GetFirstTimeLootsRo(loaded));
        }

        [Fact]
        public void AClearedPartIsSentOnceUnchangedAndAPartWithNoFirstHashIsNeverSent()
        {
            EntityHandle unit = SpawnPlayer();
            world.GetUnitCombatDB().SetPlayerIdCharacterId(unit, "ps-rules", "ps-rules-c");
            var entry = new PlayerSaveEntry("ps-rules", "ps-rules-c", PlayerSaveHashes.CreateAndInitialize(unit, world, library));
            // No class is set yet when the hashes are made, so the class hash starts Invalid.
            Assert.Equal(PlayerSaveHash.Status.Invalid, entry.SaveHashes.GetSaveHashes().Single(hash => hash.SaveComponent == SaveComponent.Class).StatusType);

            // Setting a class now does not make the class part send, because it had no valid first
            // hash.
            world.GetCharacterClassDB().SetCharacterClassDataId(unit, "clsWar01");
            // A cleared hash sends its part once even though its data is unchanged. The second
            // save then sends nothing.
            entry.SaveHashes.ClearSaveHashes(SaveComponent.PlayerReset);
            Save(entry);
            Save(entry);

            Assert.Equal(new[] { "SavePlayerReset" }, SavedParts("ps-rules"));
        }

        [Fact]
        public void SavingAPlayerNoLongerInTheWorldSendsNothingAndCountsAsDone()
        {
            EntityHandle unit = SpawnPlayer();
            var entry = new PlayerSaveEntry("ps-gone", "ps-gone-c", PlayerSaveHashes.CreateAndInitialize(unit, world, library));
            // The unit is removed before the loot change, so there is no unit to save the change
            // from.
            engine.ResolveWorldCommand(new WorldCommandRemoveUnit(unit, false), world, changes);
            world.GetUnitCombatDB().AddFirstTimeLoot(unit, "loot0001");

            // Saving a unit no longer in the world still returns true, and nothing is sent.
            Assert.True(Save(entry));
            Assert.Empty(SavedParts("ps-gone"));
        }
    }
}
