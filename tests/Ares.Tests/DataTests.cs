/*
 * These tests check that an AssetLibrary, built from JSON in a temporary folder, from the data
 * folder next to the test assembly, or through TestData.Load, creates typed objects, turns guid
 * strings into object references and answers lookups by guid and type. They then check rules kept
 * by single data types: quest progress per player count, season rewards by level, scoring tier
 * choice, cost text, AI phase choice and difficulty fallback. They also cover player-record
 * reservations, patches, conditions and flex variables. Each test builds its own library and
 * world, so nothing carries over between tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FixedPointy;
using LansaLix;
using LansaLix.Ares;
using LansaLix.Ares.SharedSOs;
using LansaLix.SharedDataLoader;
using UnityEngine;
using Xunit;

namespace Ares.Tests
{
    public class DataTests
    {
        [Fact]
        public void APrefabsFieldsNameItsOwnChildrenAndDataAndItIsFoundByItsResourcePathAndGuid()
        {
            // A random folder under the temp path keeps runs apart, and the Resources/UI subfolder
            // lets the prefab written below be reached by Resources.Load as "UI/RankIcon".
            string folder = Path.Combine(Path.GetTempPath(), "ares-tests", Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(folder, "Resources", "UI"));
            // Write adds ".json", so the bare names passed here ("tier", "blank", "visuals") are
            // the names other files use to point at them and the names the library's lookups take.
            void Write(string file, string json) => File.WriteAllText(Path.Combine(folder, file + ".json"), json);
            Write("tier", "{\"type\":\"LansaLix.Ares.SharedSOs.DifficultyTierData\",\"fields\":{\"tierNumber\":1}}");
            Write("blank", "{\"type\":\"UnityEngine.Sprite\"}");
            // The visuals data pairs the tier with the blank sprite by name; PartyRankIconUI.Set
            // later goes through this entry to pick the sprite for a tier.
            Write("visuals", "{\"type\":\"LansaLix.DifficultyTierVisualData\",\"fields\":{\"entries\":[{\"difficultyTier\":\"tier\",\"partyIconSprite\":\"blank\"}]}}");
            // The component's "icon" field names a descendant by its path from the prefab root
            // ("Frame/Icon"), and its other field names an asset file, so one fields object mixes
            // in-prefab and library references.
            Write("Resources/UI/RankIcon", "{\"type\":\"UnityEngine.GameObject\",\"name\":\"RankIcon\",\"components\":[{\"type\":\"LansaLix.PartyRankIconUI\","
                + "\"fields\":{\"icon\":\"Frame/Icon\",\"difficultyTierVisualData\":\"visuals\"}}],"
                + "\"children\":[{\"name\":\"Frame\",\"children\":[{\"name\":\"Icon\",\"components\":[{\"type\":\"UnityEngine.UI.Image\"}]}]}]}");
            var library = new AssetLibrary(folder);

            // The one prefab object has to come back from Resources.Load by its path under
            // Resources and from the library by its name, and the sprite likewise from
            // Addressables by its name.
            GameObject prefab = UnityEngine.Resources.Load<GameObject>("UI/RankIcon");
            Assert.Same(library.Get<GameObject>("RankIcon"), prefab);
            Assert.Same(library.Get<Sprite>("blank"), UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<Sprite>("blank").Result);

            // Set is called on the instance. The prefab's Image is then checked to have no sprite,
            // which shows the instance's "Frame/Icon" reference points at its own copy and not at
            // the prefab's child.
            GameObject instance = UnityEngine.Object.Instantiate(prefab);
            instance.GetComponent<PartyRankIconUI>().Set(library.Get<DifficultyTierData>("tier"));
            Assert.Same(library.Get<Sprite>("blank"), instance.transform.GetChild(0).GetChild(0).gameObject.GetComponent<UnityEngine.UI.Image>().sprite);
            Assert.Null(prefab.transform.GetChild(0).GetChild(0).gameObject.GetComponent<UnityEngine.UI.Image>().sprite);
            UnityEngine.Object.Destroy(instance);
        }

        [Fact]
        public void TheShippedDataLoadsAndAnswersLookupsByGuidAndType()
        {
            // Uses the data folder under the test's base directory rather than generated files.
            var library = new AssetLibrary(Path.Combine(AppContext.BaseDirectory, "data"));

            GlobalGameData global = library.GetOrLoadGlobalGameData();
            Assert.NotNull(global);
            // A lookup by guid returns the very object GetOrLoadGlobalGameData returned, not a
            // second one.
            Assert.True(library.TryGetData("gGd00001", out GlobalGameData byGuid));
            Assert.Same(global, byGuid);
            Assert.Equal((Fix)9, global.GetPlayerNonCombatSpeed());
            // An unknown guid gives false and leaves the out value null; the next assert shows
            // that a known guid asked for under an unrelated type also gives false.
            Assert.False(library.TryGetData("missing1", out UnitData missing));
            Assert.Null(missing);
            Assert.False(library.TryGetData("gGd00001", out UnitData wrongType, false));
        }

        [Fact]
        public void TheLoaderFillsFieldsResolvesReferencesAndKeepsInitialValues()
        {
            // Each tuple is a guid, a type name and an anonymous object of fields; a string field
            // value such as "behave01" or "loot0001" is resolved to the entry with that guid.
            var library = TestData.Load(
                ("unit0001", "UnitData", new { targetingAndMovementRadius = new { value = 1.5 }, aiBehaviorData = "behave01" }),
                ("behave01", "AIBehaviorData", new { canFlee = true }),
                ("pItem001", "PlainItemData", new { }),
                ("loot0001", "LootData", new { item = "pItem001" }),
                ("shop0001", "PurchasableData", new { purchasableItem = "loot0001" }));

            UnitData unit = library.Get<UnitData>("unit0001");
            Assert.Equal("unit0001", unit.Guid);
            // The one targetingAndMovementRadius value of 1.5 comes back as exactly Fix.Ratio(3,
            // 2) from both the targeting and the movement getter.
            Assert.Equal(Fix.Ratio(3, 2), unit.GetTargetingRadius());
            Assert.Equal(Fix.Ratio(3, 2), unit.GetMovementRadius());
            // No size was given, so Medium is what the default yields.
            Assert.Equal(GenericEntitySize.Medium, unit.GetGenericSize());
            // canFlee was set on the referenced AIBehaviorData, not on the unit, and it is read
            // through that reference even for an invalid entity in an empty world.
            Assert.True(unit.CanFlee(EntityHandle.InvalidEntity, new WorldState()));
            Assert.True(library.Get<PurchasableData>("shop0001").TryGetPurchasableItem(out LootData loot));
            Assert.Same(library.Get<LootData>("loot0001"), loot);
            // Only the one LootData counts, though the purchasable and plain item were also
            // loaded.
            Assert.Single(library.GetDataList<LootData>());
        }

        [Fact]
        public void QuestProgressScalesByPlayerCount()
        {
            var library = TestData.Load(("quest001", "QuestData", new
            {
                objectives = new object[]
                {
                    new { compositeObjectiveRequiredProgress = 10, compositeObjectiveRequiredProgressScalePerPlayerCount = new[] { 1, 1.5, 2 } },
                    new { compositeObjectiveRequiredProgress = 10 },
                },
            }));

            // Required progress is the base times the scale entry for the player count: 2 players
            // picks 1.5, so 10 × 1.5 = 15; 5 players is past the three entries and uses the last,
            // 2, giving 20; 0 players gives the plain 10, as does an objective with no scale list
            // at any count.
            var objectives = library.Get<QuestData>("quest001").Objectives;
            Assert.Equal(15, objectives[0].GetCompositeObjectiveRequiredProgressForPlayerCount(2));
            Assert.Equal(20, objectives[0].GetCompositeObjectiveRequiredProgressForPlayerCount(5));
            Assert.Equal(10, objectives[0].GetCompositeObjectiveRequiredProgressForPlayerCount(0));
            Assert.Equal(10, objectives[1].GetCompositeObjectiveRequiredProgressForPlayerCount(3));
        }

        [Fact]
        public void SeasonRewardsAreFoundByTheirLevel()
        {
            var library = TestData.Load(
                ("reward01", "SeasonRewardData", new { }),
                ("rewards1", "SeasonRewardListData", new { seasonRewardsForLevel = new object[] { new { level = 1 }, new { level = 3, premiumReward = "reward01" } } }),
                ("rewards2", "SeasonRewardListData", new { }));

            // Level 3 is listed and its premium reward resolves to the loaded reward object; level
            // 2 is not listed and is not filled from a neighbour. GetMaxLevel gives 3 here and 1
            // for a list with no entries.
            var rewards = library.Get<SeasonRewardListData>("rewards1");
            Assert.True(rewards.TryGetSeasonRewardsForLevel(3, out var level3));
            Assert.Same(library.Get<SeasonRewardData>("reward01"), level3.GetPremiumReward());
            Assert.False(rewards.TryGetSeasonRewardsForLevel(2, out _));
            Assert.Equal(3, rewards.GetMaxLevel());
            Assert.Equal(1, library.Get<SeasonRewardListData>("rewards2").GetMaxLevel());
        }

        [Fact]
        public void DailyChallengeScoringPrefersAnExactTierOverAnyTier()
        {
            var library = TestData.Load(("score001", "SharedSOs.DailyChallengeScoringData", new
            {
                encounterScoringData = new object[] { new { tier = -1, pointsForVictory = 1 }, new { tier = 2, pointsForVictory = 2 } },
            }), ("score002", "SharedSOs.DailyChallengeScoringData", new { encounterScoringData = new object[] { new { tier = 4 } } }));

            // Tier -1 stands for any tier. For tier 2 the exact entry (2 points) is chosen even
            // though the any-tier entry comes first; for tier 5 only the any-tier entry fits (1
            // point). score002 has only a tier 4 entry and no any-tier entry, so tier 5 finds
            // nothing.
            var scoring = library.Get<DailyChallengeScoringData>("score001");
            Assert.True(scoring.TryGetScoringDataForEncounter(CombatEncounterChallengeType.None, 2, out var exact));
            Assert.Equal(2, exact.PointsForVictory);
            Assert.True(scoring.TryGetScoringDataForEncounter(CombatEncounterChallengeType.None, 5, out var any));
            Assert.Equal(1, any.PointsForVictory);
            Assert.False(library.Get<DailyChallengeScoringData>("score002").TryGetScoringDataForEncounter(CombatEncounterChallengeType.None, 5, out _));
        }

        [Fact]
        public void PurchaseCostTextJoinsCostsOrSaysFree()
        {
            var library = TestData.Load(
                ("buy00001", "PurchasableData", new { purchasableCost = new object[] { new { currencyType = "Gold", currencyCost = 5 }, new { currencyType = "Trinket", currencyCost = 2 } } }),
                ("buy00002", "PurchasableData", new { }));

            // Costs are written as "Currency: amount" joined by " and ", and no costs at all
            // writes "<free>"; the builder is cleared so the second check sees only its own
            // output.
            var text = new StringBuilder();
            library.Get<PurchasableData>("buy00001").AppendCostDescription(text);
            Assert.Equal("Gold: 5 and Trinket: 2", text.ToString());
            text.Clear();
            library.Get<PurchasableData>("buy00002").AppendCostDescription(text);
            Assert.Equal("<free>", text.ToString());
        }

        [Fact]
        public void AnAIPhaseIsPickedByTheUnitsHealth()
        {
            var library = TestData.Load(
                ("status01", "StatusEffectData", new { }),
                ("behave01", "AIBehaviorData", new
                {
                    aiPhases = new object[]
                    {
                        new { hpThreshold = new { value = 75 } }, new { hpThreshold = new { value = 50 } }, new { hpThreshold = new { value = 25 } },
                        new { useLiteralHpThreshold = true, hpThreshold = new { value = 95 }, statusEffectCondition = "status01" },
                    },
                }),
                ("unit0001", "UnitData", new { aiBehaviorData = "behave01" }));
            // Health 90 of max 200 is 45 percent: below the 75 and 50 thresholds and above 25, so
            // the current phase is the 50 one and the next is the 25 one.
            var unitData = library.Get<UnitData>("unit0001");
            var world = new WorldState();
            var unit = new EntityHandle(7);
            world.GetUnitCombatDB().SetStat(unit, StatDataGuids.MaxHealth, 200);
            world.GetUnitCombatDB().SetStat(unit, StatDataGuids.Health, 90);

            Assert.True(unitData.TryGetCurrentPhase(unit, world, out AIPhase current));
            Assert.Equal((Fix)50, current.HpThreshold);
            Assert.True(unitData.TryGetNextPhase(unit, world, out AIPhase next));
            Assert.Equal((Fix)25, next.HpThreshold);

            // With one stack of the status, the phase that uses a literal threshold of 95 and
            // requires that status becomes current, although it is listed last; health 90 is under
            // 95.
            world.GetStatusEffectDB().SetNumStacks(unit, "status01", 1);
            Assert.True(unitData.TryGetCurrentPhase(unit, world, out current));
            Assert.Equal((Fix)95, current.HpThreshold);

            // At 199 of 200 health with the stacks removed, no phase fits, so the lookup fails.
            world.GetUnitCombatDB().SetStat(unit, StatDataGuids.Health, 199);
            world.GetStatusEffectDB().SetNumStacks(unit, "status01", 0);
            Assert.False(unitData.TryGetCurrentPhase(unit, world, out _));
        }

        [Fact]
        public void DifficultyScalingFallsBackWhenNoTierMatches()
        {
            var library = TestData.Load(("run00001", "RunConfigurationData", new
            {
                difficultyScalingData = new object[] { new { tier = 1 }, new { tier = 2 } },
                difficultyScalingDataFallback = new { tier = 0 },
            }));

            // Tier 2 has its own entry; tier 7 has none and returns the fallback object itself.
            var run = library.Get<RunConfigurationData>("run00001");
            Assert.Equal(2, run.GetDifficultyScalingDataForTier(2).Tier);
            Assert.Same(run.DifficultyScalingDataFallback, run.GetDifficultyScalingDataForTier(7));
        }
    }

    public class PlayerRecordTests
    {
        /// <summary>
        /// Each call loads a fresh library, so every variable is a separate object even though all
        /// share the guid "var00001".
        /// </summary>
        private static PlayerRecordVariableData Variable(string type)
        {
            return TestData.Load(("var00001", "PlayerRecordVariableData", new { dataType = type })).Get<PlayerRecordVariableData>("var00001");
        }

        [Fact]
        public void AReservationPlacesVariablesInSetsOfTheirTypeAndRefusesWhenFull()
        {
            // Set ids run from 20 to 35, sixteen sets. Bools take set 20 and integers start at 21,
            // which leaves 15 sets for integers; that is the count the final assert expects.
            var reservation = new PlayerRecordManifestSetReservation("quests", 20, 35);
            var flag1 = Variable("Bool");
            var flag2 = Variable("Bool");
            var count = Variable("Integer");

            // Adding in the order bool, integer, bool still puts the second bool in set 20 at
            // position 1, because each set holds one type and the integer opened set 21.
            Assert.True(reservation.TryAddPlayerRecordVariable(flag1));
            Assert.True(reservation.TryAddPlayerRecordVariable(count));
            Assert.True(reservation.TryAddPlayerRecordVariable(flag2));
            Assert.Equal((20, 0), (flag1.SetId, flag1.SetPosition));
            Assert.Equal((20, 1), (flag2.SetId, flag2.SetPosition));
            Assert.Equal((21, 0), (count.SetId, count.SetPosition));

            // Starts at 1 to count the integer already added, then adds until the reservation
            // refuses.
            int added = 1;
            while (reservation.TryAddPlayerRecordVariable(Variable("Integer")))
                added++;
            Assert.Equal(15 * PlayerRecordManifestData.MAX_INTEGER_VARIABLES_PER_SET, added);
        }

        [Fact]
        public void PatchesNewerThanTheSaveAreListedInOrder()
        {
            var library = TestData.Load(("patch001", "PlayerRecordPatchData", new { entries = new object[] { new { patchVersion = 1 }, new { patchVersion = 3 }, new { patchVersion = 2 } } }));
            var results = new List<PlayerRecordPatchEntry>();

            // Entries 1, 3 and 2 with a save at version 1 give only 3 and 2, kept in the entries'
            // own order and not sorted.
            library.Get<PlayerRecordPatchData>("patch001").GetAllPatchesNecessary(1, results);

            Assert.Equal(new[] { 3, 2 }, results.ConvertAll(e => e.PatchVersion));
        }

        /// <summary>
        /// The player's integer set 5 holds 9, 0 and 7: a condition on its variable at position 2
        /// compares 7 by the condition's method.
        /// </summary>
        [Fact]
        public void AConditionComparesTheIntegerAtItsVariablesPositionByItsMethod()
        {
            // Each row is a comparison method, the value put on the condition, and whether it
            // holds when the stored 7 is compared to that value (7 > 6 holds, 7 < 7 does not).
            var tests = new (string method, int value, bool met)[] { ("NotEquals", 7, false), ("NotEquals", 9, true), ("GreaterThan", 6, true), ("GreaterThan", 7, false), ("LessThan", 8, true), ("LessThan", 7, false) };
            // One condition per row, all naming the integer variable at set 5, position 2.
            AssetLibrary library = TestData.Load(("varInt01", "PlayerRecordVariableData", new { setId = 5, setPosition = 2, dataType = "Integer" }),
                ("vest0001", "EquipmentData", new { requiredPlayerRecordConditions = Array.ConvertAll(tests, test => new { playerRecordVariable = "varInt01", comparisonMethod = test.method, value = new { dataType = "Integer", intValue = test.value } }) }));
            var world = new WorldState();
            EntityHandle player = world.GetEntityDB().AddEntity(EntityType.Unit);
            // Twelve bytes hold three 4-byte integers: 9 at position 0, 0 left at position 1, and
            // 7 at bytes 8 to 11, which is position 2. The set is loaded from the Base64 text of
            // these bytes.
            byte[] bytes = new byte[12];
            BitConverter.GetBytes(9).CopyTo(bytes, 0);
            BitConverter.GetBytes(7).CopyTo(bytes, 8);
            world.GetPlayerRecordDB().LoadIntegerVariableSet(player, new PlayerRecordIntegerVariableSet(5, Convert.ToBase64String(bytes)));

            IReadOnlyList<PlayerRecordCondition> conditions = library.Get<EquipmentData>("vest0001").RequiredPlayerRecordConditions;
            // The expected results are compared, in order, with each condition's query for the
            // player.
            Assert.Equal(Array.ConvertAll(tests, test => test.met), conditions.Select(condition => PlayerRecordQuerySystem.MakeConditionQuery(player, condition, new WorldEngine(), world, library)));
        }

        [Fact]
        public void FlexVariablesCompareOnlyWithinTheirType()
        {
            // Each variable starts as a default struct, and Set gives it both a type and a value.
            PlayerRecordFlexVariable five = default, three = default, zeroInt = default, zeroByte = default, later = default, earlier = default, unsetDate = default;
            five.Set(5);
            three.Set(3);
            zeroInt.Set(0);
            zeroByte.Set((byte)0);
            later.Set(new DateTime(2026, 2, 1, 0, 0, 0, DateTimeKind.Utc));
            earlier.Set(new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc));
            // SpecifyDataType gives the variable a type but no value.
            unsetDate.SpecifyDataType(PlayerRecordVariableDataType.DateTime);

            Assert.True(five > three);
            Assert.False(three > five);
            // Int 0 and byte 0 are unequal because their types differ, even though both values are
            // zero.
            Assert.True(zeroInt != zeroByte);
            Assert.False(zeroInt.Equals(zeroByte));
            Assert.True(later > earlier);
            Assert.True(earlier < later);
            // a date with no value yet reads as the earliest date
            Assert.True(unsetDate < earlier);
            Assert.True(unsetDate.Equals(unsetDate));
            // An int set to 0 counts as the default value; a date set to a real day does not.
            Assert.True(zeroInt.IsDefaultValue());
            Assert.False(later.IsDefaultValue());
        }
    }
}
