/*
 * Tests the game's state containers: world generation, season progress, inventory slots, currency
 * amounts, inventory locations and cosmetics. One theory gets each container from Make, which
 * fills it, copies it with CopyTo and round-trips it through FlatBuffers. It then compares verify
 * hashes of the original, the copy and the unpacked value, both before and after a change to the
 * copy. The remaining facts pin down single behaviours: chunk bookkeeping, seeded random numbers,
 * season reward and history de-duplication, stack-count and currency rules, and cosmetic slots.
 * Each fill helper builds a new instance, so no test sees another's mutations.
 */
using System;
using System.Collections.Generic;
using FixedPointy;
using FlatBuffers;
using LansaLix;
using LansaLix.Ares;
using LansaLix.Ares.WorldHandle;
using Xunit;

namespace Ares.Tests
{
    public class WorldStateContainerTests
    {
        /// <summary>
        /// Each call starts from a new VerifyHash, so two results depend only on the states hashed
        /// and can be compared directly.
        /// </summary>
        private static int Hash(IVerifyHash state) => state.GetVerifyHash(new VerifyHash());

        /// <summary>
        /// Serializes one root table and wraps the bytes so a GetRootAs call can read them back.
        /// </summary>
        private static ByteBuffer Packed(Func<FlatBufferBuilder, int> pack)
        {
            // 64 is only the starting capacity; the builder grows as the pack delegate writes
            // more.
            var builder = new FlatBufferBuilder(64);
            // Finish must run before the bytes are read, since it writes the root offset that
            // GetRootAs follows.
            builder.Finish(pack(builder));
            // SizedByteArray returns just the used region, so the new buffer's position is the
            // start of the finished data.
            return new ByteBuffer(builder.SizedByteArray());
        }

        /// <summary>
        /// A container, a copy of it, a change made to the copy, and the container packed and
        /// unpacked through FlatBuffers.
        /// </summary>
        private sealed record Case(IVerifyHash State, IVerifyHash Copy, Action Change, IVerifyHash Unpacked);

        /// <summary>
        /// Sets chunk links, tags, mutators, pending choices, counters and an advanced RNG, so
        /// copying and packing must carry every kind of field to keep the hash equal.
        /// </summary>
        private static WorldGenerationDB FilledWorldGeneration()
        {
            var db = new WorldGenerationDB();
            db.SetRNGSeed(1234);
            // Drawing once after seeding moves the RNG away from its seeded state, so copies and
            // unpacked values must carry that advanced position, not just the seed.
            db.GetRNG().Next(10);
            db.SetStageGuid("stage001");
            db.SetStageObjective("object01");
            db.SetStageChallengeRating(3);
            db.SetSpawnPosition(new FixVec2((Fix)4, Fix.Ratio(-5, 2)));
            db.SetSpawnRotation((Fix)90);
            db.SetMaxPlayerCount(2);
            // Chunks 7 and 8 are registered before any chunk data is set; the unknown-chunk test
            // shows setters on an unregistered chunk are ignored.
            db.RegisterEntity(new EntityHandle(7));
            db.RegisterEntity(new EntityHandle(8));
            db.AddOutgoingBridgeToChunk(new EntityHandle(7), new EntityHandle(9), (StageWalkDirection)2);
            db.AddOutgoingChunkToChunk(new EntityHandle(7), new EntityHandle(8), (StageWalkDirection)1);
            db.SetChunkIsUnlocked(new EntityHandle(7), true);
            db.SetChunkLayerRelativeToStageStart(new EntityHandle(7), 2);
            db.SetChunkLayerAbsolute(new EntityHandle(8), 5);
            db.SetChunkGameplayTag(new EntityHandle(8), "shop");
            db.SetLastUnlockedChunk(new EntityHandle(7));
            db.AddStageMutatorsGuid("mutate01");
            db.AddDailyChallengeMutator("daily001");
            // Incremented twice, so the lookup test expects a count of 2 for this tag.
            db.IncrementGameplayTagUsed("shop");
            db.IncrementGameplayTagUsed("shop");
            db.AddUsedChunk("chunk001");
            db.SetUsedEncounters(new List<string> { "encount1" });
            db.AddVisitedStage("stage000");
            db.AddSeenStageChoice("stage002");
            db.AddSelectedVisitedStageMutator("mutate02");
            db.AddPendingChunkChoice(new EntityHandle(20), "chunk002", "elite", new List<string> { "reward01" });
            db.AddPendingVillain("villain1");
            db.SetIsRanked(true);
            db.SetRunDifficultyLevel(180);
            db.SetCurrentTier(2);
            db.SetVillainGuid("villain1");
            db.SetEncounterCountUntilForcedRandomUnitSpawn(4);
            db.SetFinalVillainChallengeFightOptionSeen(true);
            db.IncrementAbsoluteLayerCounter();
            db.IncrementNumEncountersCompletedThisStage();
            db.SetDayOfYearRunStarted(200);
            return db;
        }

        private static SeasonContext FilledSeason()
        {
            var season = new SeasonContext();
            season.SetOwnerEntityHandle(new EntityHandle(3));
            season.SetCurrentSeasonGuid("season01");
            season.SetCurrentSeasonSliceGuid("slice001");
            season.AddPendingSeasonReward("season01", "reward01");
            season.AddClaimedSeasonReward("reward00");
            season.AddPremiumPassOwnedGuid("premium1");
            season.SetCheatSeasonTimeShiftHours(6);
            season.SetSelectedRewardsSeasonGuid("season01");
            season.SetSeasonProgressLevel("season01", 4);
            season.SetSeasonItemUnlockProgressLevel(2);
            season.AddSeasonLevelHistoryEntry("season00", 9);
            return season;
        }

        /// <summary>
        /// An inventory slot holding item 11 with a stack count of 3 at paperdoll slot 2.
        /// </summary>
        private static InventoryState FilledInventory()
        {
            var state = new InventoryState();
            state.Setup(new Handle<Inventory>(5), new InventoryLocation(InventoryLocationType.Paperdoll, 2), new EntityHandle(11), 3);
            return state;
        }

        /// <summary>
        /// Each string must match a case label in Make; any unmatched name would silently fall into
        /// the cosmetic default case.
        /// </summary>
        public static IEnumerable<object[]> Containers() => new[]
        {
            new object[] { "WorldGenerationDB" }, new object[] { "SeasonContext" }, new object[] { "InventoryState" },
            new object[] { "InventoryCurrencyState" }, new object[] { "InventoryLocation" }, new object[] { "CosmeticState" },
        };

        /// <summary>
        /// Returns the filled state, an independent copy, an action that mutates only the copy, and
        /// a value rebuilt from the packed bytes.
        /// </summary>
        private static Case Make(string container)
        {
            switch (container)
            {
                case "WorldGenerationDB":
                {
                    // The copy is taken after filling, so before Change it must hash like db;
                    // Change draws from the copy's RNG only.
                    WorldGenerationDB db = FilledWorldGeneration(), copy = db.CopyTo(new WorldGenerationDB());
                    return new Case(db, copy, () => copy.GetRNG().Next(10), WorldGenerationDB.FbWorldGenerationDB.GetRootAsFbWorldGenerationDB(
                        Packed(b => WorldGenerationDB.FbWorldGenerationDB.Pack(b, db, null).Value)).UnPack());
                }
                case "SeasonContext":
                {
                    SeasonContext season = FilledSeason(), copy = season.CopyTo(new SeasonContext());
                    // Raises the copy's progress for season01 from 4 to 5, leaving the original at
                    // 4.
                    return new Case(season, copy, () => copy.IncrementSeasonProgressLevel("season01", 1), SeasonContext.FbSeasonContext.GetRootAsFbSeasonContext(
                        Packed(b => SeasonContext.FbSeasonContext.Pack(b, season, null).Value)).UnPack());
                }
                case "InventoryState":
                {
                    InventoryState state = FilledInventory(), copy = state.CopyTo(new InventoryState());
                    // Changes the copy's stack count from 3 to 4; the item handle is valid, so the
                    // count is kept.
                    return new Case(state, copy, () => copy.SetStackCount(4), InventoryState.FbInventoryState.GetRootAsFbInventoryState(
                        Packed(b => InventoryState.FbInventoryState.Pack(b, state, null).Value)).UnPack());
                }
                case "InventoryCurrencyState":
                {
                    var state = new InventoryCurrencyState();
                    // Five billion is outside the int range, so the amount must survive copying
                    // and packing as a 64-bit value.
                    state.Setup(CurrencyType.Trinket, 5_000_000_000L);
                    InventoryCurrencyState copy = state.CopyTo(new InventoryCurrencyState());
                    return new Case(state, copy, () => copy.SetAmount(7), InventoryCurrencyState.FbInventoryCurrencyState.GetRootAsFbInventoryCurrencyState(
                        Packed(b => InventoryCurrencyState.FbInventoryCurrencyState.Pack(b, state, null).Value)).UnPack());
                }
                case "InventoryLocation":
                {
                    // A location packs as a struct inside the inventory state that holds it.
                    InventoryState holder = FilledInventory(), copy = holder.CopyTo(new InventoryState());
                    // The whole holder is packed and unpacked, and the location is read from the
                    // result.
                    InventoryState unpacked = InventoryState.FbInventoryState.GetRootAsFbInventoryState(
                        Packed(b => InventoryState.FbInventoryState.Pack(b, holder, null).Value)).UnPack();
                    // State and Unpacked are locations, but Copy is the whole holder, so the
                    // theory extracts the location itself; Change moves it from slot 2 to slot 3.
                    return new Case(holder.GetInventoryLocation(), copy, () => copy.SetInventoryLocation(new InventoryLocation(InventoryLocationType.Paperdoll, 3)),
                        unpacked.GetInventoryLocation());
                }
                default:
                {
                    // Attached for class C02 to EmoteVictory; Change moves the copy to
                    // EmoteDefeat.
                    var state = new CosmeticState("cosm0001", CosmeticSlotType.Emote);
                    state.SetAttachedSlot(CharacterClassType.C02, CosmeticSlotType.EmoteVictory);
                    CosmeticState copy = state.CopyTo(new CosmeticState());
                    return new Case(state, copy, () => copy.SetAttachedSlot(CharacterClassType.C02, CosmeticSlotType.EmoteDefeat), CosmeticState.FbCosmeticState.GetRootAsFbCosmeticState(
                        Packed(b => CosmeticState.FbCosmeticState.Pack(b, state, null).Value)).UnPack());
                }
            }
        }

        [Theory]
        [MemberData(nameof(Containers))]
        public void ACopyHashesTheSameAChangeDoesNotAndPackThenUnpackKeepsTheState(string container)
        {
            Case c = Make(container);
            // For locations, Copy is an InventoryState, so its location is read out before
            // hashing.
            IVerifyHash copy = container == "InventoryLocation" ? ((InventoryState)c.Copy).GetInventoryLocation() : c.Copy;

            // Both equality checks run before Change, because Change mutates the copy.
            Assert.Equal(Hash(c.State), Hash(copy));
            Assert.Equal(Hash(c.State), Hash(c.Unpacked));
            c.Change();
            // The location is read again after Change so the hash sees the location the change
            // set.
            IVerifyHash changed = container == "InventoryLocation" ? ((InventoryState)c.Copy).GetInventoryLocation() : c.Copy;
            // State must still hash as before, showing the copy shares no mutable data with it.
            Assert.NotEqual(Hash(c.State), Hash(changed));
        }

        /// <summary>
        /// The unpacked value and the copy are made before chunk 7 is unregistered from db, so
        /// their answers must come from their own chunk data.
        /// </summary>
        [Fact]
        public void AnUnpackedOrCopiedWorldGenerationAnswersChunkLookupsFromItsOwnChunks()
        {
            WorldGenerationDB db = FilledWorldGeneration();
            WorldGenerationDB unpacked = WorldGenerationDB.FbWorldGenerationDB.GetRootAsFbWorldGenerationDB(
                Packed(b => WorldGenerationDB.FbWorldGenerationDB.Pack(b, db, null).Value)).UnPack();
            WorldGenerationDB copy = db.CopyTo(new WorldGenerationDB());
            db.UnregisterEntity(new EntityHandle(7));

            foreach (WorldGenerationDB read in new[] { unpacked, copy })
            {
                Assert.True(read.GetChunkIsUnlocked(new EntityHandle(7)));
                Assert.Equal(2, read.GetChunkLayerRelativeToStageStart(new EntityHandle(7)));
                // Chunk 7 has both a bridge to 9 and a chunk link to 8, but only one outgoing
                // chunk is expected.
                Assert.Equal(1, read.GetNumOutgoingChunksForChunk(new EntityHandle(7)));
                Assert.Equal("shop", read.GetChunkGameplayTag(new EntityHandle(8)));
                Assert.Equal(2, read.GetCountGameplayTagUsed("shop"));
                Assert.True(read.TryGetPendingChunkChoiceForInteractable(new EntityHandle(20), out PendingChunkChoice.IReadonly choice));
                Assert.Equal("chunk002", choice.GetChunkGuid());
                // db's RNG is copied before drawing, so db itself is not advanced; each read's RNG
                // must sit at the same position as db's.
                Assert.Equal(db.GetRNG().CopyTo(new RNG(0)).Next(1000), read.GetRNG().Next(1000));
            }
            // Confirms the unregister did reach db, so the answers above cannot have come from
            // shared data.
            Assert.False(db.GetHasEntity(new EntityHandle(7)));
        }

        [Fact]
        public void ChunksRegisterOnceStartOutsideAnyLayerAndAnUnknownChunkAnswersDefaults()
        {
            var db = new WorldGenerationDB();
            db.RegisterEntity(new EntityHandle(4));
            // The second registration of chunk 4 is expected to add nothing, leaving one active
            // chunk.
            db.RegisterEntity(new EntityHandle(4));
            db.SetChunkIsUnlocked(new EntityHandle(99), true);

            Assert.Single(db.GetActiveStageChunks());
            // A freshly registered chunk reports layer -1 until a layer is set.
            Assert.Equal(-1, db.GetChunkLayerRelativeToStageStart(new EntityHandle(4)));
            Assert.False(db.GetChunkIsUnlocked(new EntityHandle(99)));
            Assert.Empty(db.GetOutgoingChunksForChunk(new EntityHandle(99)));
        }

        [Fact]
        public void TheSameSeedGivesTheSameNumbersAndAResetStartsThemOver()
        {
            var rng = new RNG(42);
            int[] first = { rng.Next(1000), rng.Next(1000), rng.Next(1000) };
            // Taken after three draws from seed 42, so the copy sits at the same position the
            // reset RNG reaches after the three draws at the next check.
            RNG copy = rng.CopyTo(new RNG(0));
            rng.Reset(42);

            Assert.Equal(first, new[] { rng.Next(1000), rng.Next(1000), rng.Next(1000) });
            Assert.Equal(rng.Next(1000), copy.Next(1000));
            // Each new RNG(43) yields its first draw, so the array holds three equal values, which
            // must differ from seed 42's sequence.
            Assert.NotEqual(first, new[] { new RNG(43).Next(1000), new RNG(43).Next(1000), new RNG(43).Next(1000) });
            Fix fraction = rng.NextFix();
            // NextFix stays in the half-open range from zero up to but not including one.
            Assert.True(fraction >= Fix.Zero && fraction < Fix.One);
            FixVec2 direction = rng.NextFixVec2();
            // NextFixVec2 gives a unit-length direction, checked to two decimal places.
            Assert.Equal(1.0, Math.Sqrt((double)direction.GetSqrMagnitude()), 2);
        }

        [Fact]
        public void SeasonRewardsAndHistoryAreKeptOnceAndProgressStartsWhereItIsFirstRaised()
        {
            var season = new SeasonContext();
            season.AddPendingSeasonReward("season01", "reward01");
            season.AddPendingSeasonReward("season01", "reward01");
            season.AddPendingSeasonReward("season02", "reward01");
            season.AddClaimedSeasonReward("reward00");
            season.AddClaimedSeasonReward("reward00");
            season.AddSeasonLevelHistoryEntry("season01", 3);
            season.AddSeasonLevelHistoryEntry("season01", 8);
            season.IncrementSeasonProgressLevel("season01", 2);
            season.IncrementSeasonProgressLevel("season01", 3);

            // The repeated season01/reward01 pair is dropped, but the same reward under season02
            // is kept, giving two entries.
            Assert.Equal(2, season.GetPendingSeasonRewards().Count);
            Assert.True(season.TryFindPendingSeasonReward(season.GetPendingSeasonRewards()[1].GetTransactionGuid(), out var reward));
            Assert.Equal("season02", reward.GetSeasonDataGuid());
            Assert.Single(season.GetClaimedSeasonRewards());
            // The second history entry for season01 is ignored, so the first level, 3, stays.
            Assert.Equal(3, Assert.Single(season.GetSeasonLevelHistory()).GetSeasonLevel());
            // Progress starts unset and is raised by 2 then 3, giving 5.
            Assert.Equal(5, season.GetSeasonProgressLevel("season01"));
            // Removing by reward guid clears both pending entries, whatever their season.
            season.RemovePendingSeasonReward("reward01");
            Assert.Empty(season.GetPendingSeasonRewards());
        }

        [Fact]
        public void AnInventorySlotKeepsItsCountInStepWithItsItemAndACurrencyNeverGoesBelowZero()
        {
            var slot = new InventoryState();
            slot.Setup(new Handle<Inventory>(1), new InventoryLocation(InventoryLocationType.Paperdoll, 0), new EntityHandle(4), 0);
            // Setup with a count of 0 and a valid item yields a count of 1.
            Assert.Equal(1, slot.GetStackCount());
            slot.SetItemHandle(EntityHandle.InvalidEntity);
            slot.SetStackCount(5);
            // With an invalid item handle, setting 5 still reads back as 0.
            Assert.Equal(0, slot.GetStackCount());

            var currency = new InventoryCurrencyState();
            currency.SetAmount(-5);
            // SetAmount clamps -5 to 0, yet Setup below stores -5 unchanged.
            Assert.Equal(0, currency.GetAmount());
            currency.Setup(CurrencyType.Gold, -5);
            Assert.Equal(-5, currency.GetAmount());
        }

        [Fact]
        public void ASharedCosmeticIsWornInOneSlotForEveryClassAndOneWithoutASlotCannotBeWorn()
        {
            var emote = new CosmeticState("cosm0001", CosmeticSlotType.Emote);
            emote.SetAttachedSlot(CharacterClassType.C01, CosmeticSlotType.EmoteEndTurn);
            var unslotted = new CosmeticState("cosm0002", CosmeticSlotType.None);
            unslotted.SetAttachedSlot(CharacterClassType.C01, CosmeticSlotType.Emote);

            // The slot set for C01 is read back for C05, so one slot applies to every class.
            Assert.Equal(CosmeticSlotType.EmoteEndTurn, emote.GetAttachedSlot(CharacterClassType.C05));
            Assert.True(emote.IsAttachedToAnyClass());
            // A cosmetic created with slot type None ignores the attach and stays unattached.
            Assert.Equal(CosmeticSlotType.None, unslotted.GetAttachedSlot(CharacterClassType.C01));
            Assert.False(unslotted.IsAttachedToAnyClass());
        }
    }
}
