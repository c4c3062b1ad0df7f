/*
 * Exercises the gameplay helpers against a fresh world and engine in each test. The areas covered
 * are difficulty rank, tier and multiplier lookups, end-of-run rank updates, enemy spawning and
 * removal, turn-start resource refresh, XP grants and decoration lookup. Units are created through
 * Spawn, which fixes every spawn argument except data, team and target databases. SpawnPlayer
 * builds on Spawn and also tags the unit with player and party ids and a rank on the stat for one
 * party size. Tests needing only global game data read the shared shipped library; the rest load
 * it with an enemy and a hero added.
 */
using System.IO;
using System.Linq;
using FixedPointy;
using LansaLix;
using LansaLix.Ares;
using LansaLix.Ares.Networking;
using LansaLix.Ares.SharedSOs;
using LansaLix.SharedDataLoader;
using Xunit;

namespace Ares.Tests
{
    /// <summary>
    /// The helpers run on the shipped difficulty data: tiers at 0 (the rank-override floor), 100 and
    /// 250 with rank scales of 1, 1.2 and 2 on enemy health; two players scale enemy health by 1.5
    /// and attack by 1.25. Spawning records profile samples, so these share the trace's collection.
    /// </summary>
    [Collection("ReplayHelper")]
    public class SimulationHelperTests
    {
        /// <summary>
        /// Read back as the grunt's attack; it is the same guid as the grunt's second data entry,
        /// so its expected value follows from that entry's 10.
        /// </summary>
        private const string Attack = "SF1ScOK9";

        /// <summary>
        /// Shipped data plus an enemy carrying two stat entries, 105 and 10, and a hero with no
        /// fields; each call writes a new temp folder, so tests never share loaded units.
        /// </summary>
        private static AssetLibrary Library() => TestData.LoadWithShipped(
            ("grunt001", "UnitData", new { statEntries = new { statEntries = new object[]
            {
                new { entryStatData = "VOj3zfre", entryValue = 105 },
                new { entryStatData = "SF1ScOK9", entryValue = 10 },
            } } }),
            ("hero0001", "UnitData", new { }));

        /// <summary>
        /// Loaded once from the data folder beside the test binaries and only read, so tests that
        /// need global game data alone can share it.
        /// </summary>
        private static readonly AssetLibrary Shipped = new AssetLibrary(Path.Combine(System.AppContext.BaseDirectory, "data"));

        /// <summary>
        /// Every spawn uses the same position arguments, GeneralEnemy scaling and all flags false;
        /// only data, team and the target databases vary.
        /// </summary>
        private static EntityHandle Spawn(string unitData, Team team, WorldEngine engine, WorldState world, AssetLibrary library, WorldStateChanges changes) =>
            SpawnUnitHelper.SpawnUnit(FixVec2.Zero, new FixVec2((Fix)3, (Fix)4), Fix.Zero, team, unitData, false, CombatEncounterEnemyScalingModel.GeneralEnemy,
                0, -1, false, false, false, false, engine, world, library, changes);

        /// <summary>
        /// The rank goes on the stat for the given party size only, so a lookup made for another
        /// party size does not see it.
        /// </summary>
        private static EntityHandle SpawnPlayer(string playerId, string partyId, int rank, int partySize, WorldEngine engine, WorldState world, AssetLibrary library)
        {
            // Its own change list is thrown away, so player spawns never appear in the changes a
            // test asserts on.
            EntityHandle player = Spawn("hero0001", Team.Player, engine, world, library, new WorldStateChanges());
            world.GetUnitCombatDB().SetPlayer(player, playerId, partyId);
            world.GetUnitCombatDB().SetStat(player, StatDataGuids.GetRankedDifficultyStat(partySize), rank);
            return player;
        }

        [Fact]
        public void TheTeamRunsAtItsHighestRankUnlessTheOverrideLowersItNoFurtherThanTheOverrideFloor()
        {
            // Party one holds ranks 120 and 260; the 900 player is in another party and must not
            // raise party one's result.
            AssetLibrary library = Library();
            var engine = new WorldEngine();
            var world = new WorldState();
            SpawnPlayer("player01", "party001", 120, 2, engine, world, library);
            SpawnPlayer("player02", "party001", 260, 2, engine, world, library);
            SpawnPlayer("player03", "party002", 900, 2, engine, world, library);

            // With no override (-1) the result is the highest member rank, 260; the 900 from the
            // other party is ignored.
            Assert.Equal(260, DifficultyHelper.CalculateTeamRunDifficultyLevel("party001", 2, -1, world, library));
            // An override of 150 lowers 260 to 150, while 300 at the next line cannot raise it
            // above 260.
            Assert.Equal(150, DifficultyHelper.CalculateTeamRunDifficultyLevel("party001", 2, 150, world, library));
            Assert.Equal(260, DifficultyHelper.CalculateTeamRunDifficultyLevel("party001", 2, 300, world, library));
            // Ranks were set only on the two-player stat, so for a party size of 1 the expected
            // result is 0, the floor, even with an override of 150.
            Assert.Equal(0, DifficultyHelper.CalculateTeamRunDifficultyLevel("party001", 1, 150, world, library));
        }

        [Fact]
        public void ALevelFallsInTheTierWithTheHighestThresholdItReaches()
        {
            GlobalGameData global = Shipped.GetOrLoadGlobalGameData();

            // 180 is past the 100 threshold but short of 250, so it lands in tier 1.
            Assert.Equal("dfcTier1", DifficultyHelper.GetDifficultyTierData(global, 180, out int tier).Guid);
            Assert.Equal(1, tier);
            // Levels below the lowest threshold still map to tier 0, and anything from 250 upward,
            // including 5000, stays at the top tier 2.
            Assert.Equal(new[] { 0, 0, 1, 2, 2 }, new[] { -5, 99, 100, 250, 5000 }.Select(level => DifficultyHelper.GetTierLevel(global, level)));
            Assert.True(DifficultyHelper.TryGetTierLevelByGuid(global, "dfcTier2", out int byGuid));
            Assert.Equal(2, byGuid);
            // An unknown guid gives false and writes -1 to the out value.
            Assert.False(DifficultyHelper.TryGetTierLevelByGuid(global, "missing1", out int missing));
            Assert.Equal(-1, missing);
            // The maximum is the top tier's threshold, 250, not an upper bound on levels.
            Assert.Equal((0, 250), (DifficultyHelper.GetMinDifficultyLevel(global), DifficultyHelper.GetMaxDifficultyLevel(global)));
        }

        [Fact]
        public void AMultiplierIsTheTierScaleTimesThePlayerCountScaleAndOneWithoutBalanceData()
        {
            GlobalGameData global = Shipped.GetOrLoadGlobalGameData();

            // Level 260 is tier 2, rank scale 2, times the two-player health scale 1.5, giving 3.
            Assert.Equal((Fix)3, DifficultyHelper.GetEnemyMaxHealthScale(global, 260, 2));
            // Level 120 is tier 1, scale 1.2; the one-player factor leaves it at 6/5.
            Assert.Equal(Fix.Ratio(6, 5), DifficultyHelper.GetEnemyMaxHealthScale(global, 120, 1));
            Assert.Equal(Fix.Ratio(3, 2), DifficultyHelper.GetEnemyXPMultiplier(global, 120, 2));
            // Level 0 is tier 0, scale 1, so attack carries only the two-player 1.25.
            Assert.Equal(Fix.Ratio(5, 4), DifficultyHelper.GetEnemyAttackMultiplier(global, 0, 2));
            // Player counts 3 and 0 have no balance data, so the multiplier falls back to one even
            // at level 260.
            Assert.Equal(Fix.One, DifficultyHelper.GetEnemyMaxHealthScale(global, 260, 3));
            Assert.Equal(Fix.One, DifficultyHelper.GetEnemyMaxHealthScale(global, 260, 0));
        }

        [Fact]
        public void APartysTierIsTheHighestOfItsMembersInTheWorldOrAsTheyReportIt()
        {
            AssetLibrary library = Library();
            var engine = new WorldEngine();
            var world = new WorldState();
            // In the world the party's ranks are 120 and 20, so the highest is in tier 1.
            EntityHandle leader = SpawnPlayer("player01", "party001", 120, 2, engine, world, library);
            SpawnPlayer("player02", "party001", 20, 2, engine, world, library);
            var members = new[] { new PartyMember { playerId = "player01" }, new PartyMember { playerId = "absent01", rankedModeDifficultyLevel = 300 } };

            Assert.Equal(1, DifficultyHelper.GetMaxPartyTierLevel(leader, world.GetUnitCombatDBRo(), library.GetOrLoadGlobalGameData()));
            // The passed list adds a member absent from the world who reports 300, which reaches
            // tier 2 and raises the result.
            Assert.Equal(2, DifficultyHelper.GetMaxPartyTierLevel(leader, world.GetUnitCombatDBRo(), library.GetOrLoadGlobalGameData(), members));
        }

        [Fact]
        public void AWonRunMovesEachPlayerToTheNextTierAndALostOneOnlyCountsTheLoss()
        {
            AssetLibrary library = Library();
            var engine = new WorldEngine();
            var world = new WorldState();
            // The run is set at level 100, tier 1, so a win should move the rank to 250, the start
            // of tier 2.
            world.GetWorldGenerationDB().SetStageGuid("stage001");
            world.GetWorldGenerationDB().SetRunDifficultyLevel(100);
            EntityHandle player = SpawnPlayer("player01", "party001", 120, 1, engine, world, library);
            string rankStat = StatDataGuids.GetRankedDifficultyStat(1);

            // A run ending with no result leaves the rank at 120, sets the first counted stat to 1
            // and leaves the second at 0.
            world.GetRunTrackingDB().SetRunEndType(RunEndType.None);
            DifficultyHelper.UpdateEndOfRunRankDeltasForAllPlayersInRun(engine, world, library, new WorldStateChanges());
            Assert.Equal((120, 1, 0), (world.GetUnitCombatDB().GetFunctionalStat(player, rankStat),
                world.GetUnitCombatDB().GetFunctionalStat(player, "sqThf2PJ"), world.GetUnitCombatDB().GetFunctionalStat(player, "9QpTgVjt")));

            world.GetRunTrackingDB().SetRunEndType(RunEndType.Victory);
            // After a victory the rank becomes 250 and the second counted stat becomes 1.
            DifficultyHelper.UpdateEndOfRunRankDeltasForAllPlayersInRun(engine, world, library, new WorldStateChanges());
            Assert.Equal((250, 1), (world.GetUnitCombatDB().GetFunctionalStat(player, rankStat), world.GetUnitCombatDB().GetFunctionalStat(player, "9QpTgVjt")));

            // At the top tier the rank stays at the tier's start.
            DifficultyHelper.UpdateEndOfRunRankDeltasForAllPlayersInRun(engine, world, library, new WorldStateChanges());
            Assert.Equal(250, world.GetUnitCombatDB().GetFunctionalStat(player, rankStat));
        }

        [Fact]
        public void ASpawnedEnemyHasItsDataStatsScaledForThePartyAndRemovingItTakesItOut()
        {
            AssetLibrary library = Library();
            var engine = new WorldEngine();
            var world = new WorldState();
            var changes = new WorldStateChanges();
            // A max player count of 2 selects the two-player scales, 1.5 on health and 1.25 on
            // attack.
            world.GetWorldGenerationDB().SetMaxPlayerCount(2);

            EntityHandle grunt = Spawn("grunt001", Team.Enemy, engine, world, library, changes);

            UnitCombatDB units = world.GetUnitCombatDB();
            // 105 x 1.5 = 157.5 and 10 x 1.25 = 12.5: a growing stat rounds up.
            Assert.Equal((158, 158, 13), (units.GetFunctionalStat(grunt, StatDataGuids.MaxHealth), units.GetFunctionalStat(grunt, StatDataGuids.Health), units.GetFunctionalStat(grunt, Attack)));
            Assert.Equal(Team.Enemy, units.GetTeam(grunt));
            // The spawn records exactly one change, a unit-added change whose hp already carries
            // the scaled 158.
            WorldStateChangeUnitAdded added = Assert.IsType<WorldStateChangeUnitAdded>(Assert.Single(changes.WorldStateChangesListRo));
            Assert.Equal((grunt, 158), (added.Unit, added.HpEnergyShield.hp));

            SpawnUnitHelper.RemoveUnit(grunt, false, engine, world, library, changes);
            // Removal is called twice, yet the change list ends with one removed and one
            // save-disable change, so the second call adds nothing.
            SpawnUnitHelper.RemoveUnit(grunt, false, engine, world, library, changes);

            Assert.False(world.GetEntityDB().GetHasEntity(grunt));
            Assert.False(units.GetHasEntity(grunt));
            Assert.Equal(new WorldStateChange[] { added, new WorldStateChangeUnitRemoved(grunt), new WorldStateChangePlayerSaveDisable(grunt) }, changes.WorldStateChangesListRo);
        }

        [Fact]
        public void AUnitsTurnStartDropsItsEnergyShieldFillsItsManaAndReportsItsHealth()
        {
            AssetLibrary library = Library();
            var engine = new WorldEngine();
            var world = new WorldState();
            var changes = new WorldStateChanges();
            EntityHandle grunt = Spawn("grunt001", Team.Enemy, engine, world, library, new WorldStateChanges());
            // Handle 500 is chosen only to be a zone distinct from the spawned unit.
            var zone = new EntityHandle(500);
            world.GetCombatZoneDB().AddCombatZone(zone, (Fix)10);
            // The zone is put in an enemy turn start so that the enemy placed in it is seen as in
            // active combat.
            world.GetCombatZoneDB().SetCombatState(zone, new CombatState(TurnPhase.EnemyTurnStart));
            world.GetUnitCombatDB().SetCombatZoneEntityHandle(grunt, zone);
            // This stat starts at 6 and must be 0 after the turn start; mana starts at 1 of 4 and
            // must be refilled to 4.
            world.GetUnitCombatDB().SetStat(grunt, "A3xbQ1as", 6);
            world.GetUnitResourceDB().SetMaxMana(grunt, 4);
            world.GetUnitResourceDB().SetMana(grunt, 1);

            CombatEngineHelper.RefreshResourcesOnTurnStart(grunt, world.GetUnitCombatDB(), world.GetUnitResourceDB(), world.GetCombatZoneDBRo(), changes);

            Assert.Equal(0, world.GetUnitCombatDB().GetFunctionalStat(grunt, "A3xbQ1as"));
            Assert.Equal(4, world.GetUnitResourceDB().GetMana(grunt));
            var change = Assert.IsType<WorldStateChangeModifyHpEnergyShieldStat>(Assert.Single(changes.WorldStateChangesListRo));
            // No player count is set in this world and the reported hp is the raw data value, 105
            // of 105.
            Assert.Equal((Team.Enemy, true, 105, 105, 0, GameplayChangeContext.StartOfCombatTurn),
                (change.Team, change.IsInActiveCombat, change.HpEnergyShield.hp, change.HpEnergyShield.maxHp, change.HpEnergyShield.energyShield, change.Context));
        }

        /// <summary>
        /// At run level 120 (Silver) XP is scaled by 1.5: 7 gives 10, the fraction dropped.
        /// </summary>
        [Fact]
        public void GrantedXpIsScaledByTheRunsTierWithTheFractionDroppedAndAZeroRewardGrantsNothing()
        {
            AssetLibrary library = Library();
            var engine = new WorldEngine();
            var world = new WorldState();
            // Run level and max player count set the XP scale to 1.5, which turns 7 into 10.5.
            world.GetWorldGenerationDB().SetRunDifficultyLevel(120);
            world.GetWorldGenerationDB().SetMaxPlayerCount(1);
            EntityHandle player = SpawnPlayer("player01", "party001", 120, 1, engine, world, library);

            LevelingHelper.GrantXPWithBoostedDeduction(player, 7, LevelingHelper.GrantXpReason.EnemyKilled, GameplayChangeContext.None,
                out int multiplied, out _, engine, world, library, new WorldStateChanges());
            LevelingHelper.GrantXPWithBoostedDeduction(player, 0, LevelingHelper.GrantXpReason.EnemyKilled, GameplayChangeContext.None,
                out int none, out int noneBoosted, engine, world, library, new WorldStateChanges());

            // 10.5 is truncated to 10, unlike stat growth at spawn, where 157.5 rounded up to 158;
            // both the out value and the XP stat read 10.
            Assert.Equal(10, multiplied);
            Assert.Equal(10, world.GetUnitCombatDB().GetFunctionalStat(player, StatHelper.XpStatDataGuid));
            // A reward of 0 reports 0 granted and 0 boosted.
            Assert.Equal((0, 0), (none, noneBoosted));
        }

        [Fact]
        public void ADecorationIsFoundByTheDataItWasPlacedFromAndTheFirstPlacedWins()
        {
            var decorations = new DecorationDB();
            var dataGuids = new ScriptableObjectDB();
            // Entities 2 and 3 share one data guid, in that order, to show which one a lookup
            // returns.
            foreach (var (id, guid) in new[] { (1, "tree0001"), (2, "rock0001"), (3, "rock0001") })
            {
                decorations.AddDecoration(new EntityHandle(id));
                dataGuids.SetGuid(new EntityHandle(id), guid);
            }

            // The earlier of the two matching decorations, 2, wins; a guid no decoration uses
            // gives InvalidEntity.
            Assert.Equal(new EntityHandle(2), DecorationHelper.FindDecorationWithSOGuid("rock0001", decorations, dataGuids));
            Assert.Equal(EntityHandle.InvalidEntity, DecorationHelper.FindDecorationWithSOGuid("bush0001", decorations, dataGuids));
        }
    }
}
