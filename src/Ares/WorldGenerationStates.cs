/*
 * Run state records for world generation: chunk choices offered at interactables, villains still
 * to fight, the active daily challenge, used socket content, per-tag use counts and party
 * information. Each class copies its fields into a caller-supplied instance through CopyTo and
 * folds them into a shared VerifyHash in a fixed order through GetVerifyHash. A nested struct
 * converts each class to and from FlatBuffers: UnPack reads a table and the static Pack writes
 * one. Reordering the hash calls changes every hash built after them, and renumbering a slot stops
 * buffers written with the old layout from reading correctly.
 */
using System.Collections.Generic;
using FlatBuffers;

namespace LansaLix.Ares
{
    /// <summary>
    /// A chunk offered as a choice at an interactable, with the gameplay tag and the combat-reward
    /// interactables it was offered with.
    /// </summary>
    public sealed class PendingChunkChoice : IVerifyHash, ICopyTo<PendingChunkChoice>, PendingChunkChoice.IReadonly
    {
        /// <summary>
        /// Getter-only view of the interactable and the chunk id; the setter and the other fields
        /// are left off it.
        /// </summary>
        public interface IReadonly
        {
            EntityHandle GetInteractableHandle();
            string GetChunkGuid();
        }

        private EntityHandle interactableHandle;
        /// <summary>
        /// Strings default to empty, not null, although UnPack can still leave them null when the
        /// buffer lacks the field.
        /// </summary>
        private string chunkGuid = string.Empty;
        private string gameplayTag = string.Empty;
        private List<string> combatRewardInteractables = new List<string>();

        public PendingChunkChoice()
        {
        }

        public PendingChunkChoice(EntityHandle setInteractableHandle, string setChunkGuid, string setGameplayTag, List<string> setCombatRewardInteractables)
        {
            interactableHandle = setInteractableHandle;
            chunkGuid = setChunkGuid;
            gameplayTag = setGameplayTag;
            // Copies the caller's list, so later edits to the caller's list do not reach this
            // choice.
            combatRewardInteractables = new List<string>(setCombatRewardInteractables);
        }

        public EntityHandle GetInteractableHandle() { return interactableHandle; }
        /// <summary>
        /// Only the interactable has a setter; the other fields change only through construction,
        /// CopyTo or UnPack.
        /// </summary>
        public void SetInteractableHandle(EntityHandle setInteractableHandle) { interactableHandle = setInteractableHandle; }
        public string GetChunkGuid() { return chunkGuid; }

        public PendingChunkChoice CopyTo(PendingChunkChoice copyTo)
        {
            copyTo.interactableHandle = interactableHandle;
            copyTo.chunkGuid = chunkGuid;
            copyTo.gameplayTag = gameplayTag;
            // Passes the target's existing list to the ShallowCopyTo helper instead of assigning
            // this list to it, so the two choices never end up holding the same list object.
            combatRewardInteractables.ShallowCopyTo(copyTo.combatRewardInteractables);
            return copyTo;
        }

        /// <summary>
        /// Advances the interactable id, the chunk guid's CRC, the tag's CRC, then the list; with
        /// two reward names the list adds three values: the count 2, then each name's CRC. Returns
        /// the running hash, which includes everything advanced before this call.
        /// </summary>
        public int GetVerifyHash(VerifyHash hash)
        {
            hash.Advance(interactableHandle);
            hash.Advance(chunkGuid);
            hash.Advance(gameplayTag);
            hash.AdvanceList(combatRewardInteractables);
            return hash.hash;
        }

        public struct FbPendingChunkChoice : IFlatbufferObject
        {
            private Table __p;
            public ByteBuffer ByteBuffer { get { return __p.bb; } }
            public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
            public FbPendingChunkChoice __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

            /// <summary>
            /// Each field sits at vtable offset 4 + 2 × slot: slot 0 at 4, slot 1 at 6, slot 2 at
            /// 8, slot 3 at 10. An offset of 0 means the field is absent, which gives null here.
            /// </summary>
            public EntityHandle.FbEntityHandle? InteractableHandle { get { int o = __p.__offset(4); return o != 0 ? (EntityHandle.FbEntityHandle?)(new EntityHandle.FbEntityHandle()).__assign(o + __p.bb_pos, __p.bb) : null; } }
            public string ChunkGuid { get { int o = __p.__offset(6); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
            public string GameplayTag { get { int o = __p.__offset(8); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
            /// <summary>
            /// Each vector element is a 4-byte offset to a string, so j = 2 starts 8 bytes past the
            /// first element; j must stay below CombatRewardInteractablesLength.
            /// </summary>
            public string CombatRewardInteractables(int j) { int o = __p.__offset(10); return o != 0 ? __p.__string(__p.__vector(o) + j * 4) : null; }
            public int CombatRewardInteractablesLength { get { int o = __p.__offset(10); return o != 0 ? __p.__vector_len(o) : 0; } }

            public PendingChunkChoice UnPack() {
                var _o = new PendingChunkChoice();
                // An absent handle unpacks as a default EntityHandle; absent strings come back as
                // null, not the empty string the constructors use.
                _o.interactableHandle = this.InteractableHandle.HasValue ? this.InteractableHandle.Value.UnPack() : new EntityHandle();
                _o.chunkGuid = this.ChunkGuid;
                _o.gameplayTag = this.GameplayTag;
                // Appends to the list the new object already holds, so entries keep their buffer
                // order.
                for (var _j = 0; _j < this.CombatRewardInteractablesLength; ++_j) {_o.combatRewardInteractables.Add(this.CombatRewardInteractables(_j));}
                return _o;
            }
            public static Offset<FbPendingChunkChoice> Pack(FlatBufferBuilder builder, PendingChunkChoice _o, IFlatBufferContext context) {
                // A null object packs as the default offset, 0.
                if (_o == null) return default(Offset<FbPendingChunkChoice>);
                // Strings and the vector are created before StartTable because FlatBuffers cannot
                // build other objects while a table is open.
                var _chunkGuid = builder.CreateString(_o.chunkGuid);
                var _gameplayTag = builder.CreateString(_o.gameplayTag);
                var __combatRewardInteractables = new StringOffset[_o.combatRewardInteractables.Count];
                for (var _j = 0; _j < __combatRewardInteractables.Length; ++_j) __combatRewardInteractables[_j] = builder.CreateString(_o.combatRewardInteractables[_j]);
                // Element size 4 and alignment 4: the vector holds one 4-byte string offset per
                // entry.
                builder.StartVector(4, __combatRewardInteractables.Length, 4); builder.Add(__combatRewardInteractables); var _combatRewardInteractables = builder.EndVector();
                // Four slots, matching the reader's offsets 4 through 10; the slot numbers, not
                // the order of the Add calls, decide where each field is read back from.
                builder.StartTable(4);
                builder.AddOffset(3, _combatRewardInteractables.Value, 0);
                builder.AddOffset(2, _gameplayTag.Value, 0);
                builder.AddOffset(1, _chunkGuid.Value, 0);
                // The handle is a struct, so it is written inline inside the open table rather
                // than created beforehand like the strings.
                builder.AddStruct(0, EntityHandle.FbEntityHandle.Pack(builder, _o.interactableHandle, context).Value, 0);
                return new Offset<FbPendingChunkChoice>(builder.EndTable());
            }
        }
    }

    /// <summary>
    /// A villain waiting to be fought in the run.
    /// </summary>
    public sealed class PendingVillain : IVerifyHash, ICopyTo<PendingVillain>, PendingVillain.IReadonly
    {
        /// <summary>
        /// Getter-only view of the villain id.
        /// </summary>
        public interface IReadonly
        {
            string GetVillainGuid();
        }

        private string villainGuid = string.Empty;

        public PendingVillain()
        {
        }

        public PendingVillain(string setVillainGuid)
        {
            villainGuid = setVillainGuid;
        }

        public string GetVillainGuid() { return villainGuid; }

        public PendingVillain CopyTo(PendingVillain copyTo)
        {
            copyTo.villainGuid = villainGuid;
            return copyTo;
        }

        public int GetVerifyHash(VerifyHash hash)
        {
            // Adds a single value to the running hash: the CRC of the villain id.
            hash.Advance(villainGuid);
            return hash.hash;
        }

        public struct FbPendingVillain : IFlatbufferObject
        {
            private Table __p;
            public ByteBuffer ByteBuffer { get { return __p.bb; } }
            public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
            public FbPendingVillain __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

            /// <summary>
            /// Slot 0 at vtable offset 4; an absent field gives null, which UnPack hands directly
            /// to the constructor.
            /// </summary>
            public string VillainGuid { get { int o = __p.__offset(4); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }

            public PendingVillain UnPack() { return new PendingVillain(this.VillainGuid); }
            public static Offset<FbPendingVillain> Pack(FlatBufferBuilder builder, PendingVillain _o, IFlatBufferContext context) {
                if (_o == null) return default(Offset<FbPendingVillain>);
                var _villainGuid = builder.CreateString(_o.villainGuid);
                builder.StartTable(1);
                builder.AddOffset(0, _villainGuid.Value, 0);
                return new Offset<FbPendingVillain>(builder.EndTable());
            }
        }
    }

    /// <summary>
    /// A daily challenge on offer, for one party size.
    /// </summary>
    public sealed class ActiveDailyChallenge : IVerifyHash, ICopyTo<ActiveDailyChallenge>, ActiveDailyChallenge.IReadonly
    {
        /// <summary>
        /// Getter-only view that exposes the party size and the start date.
        /// </summary>
        public interface IReadonly
        {
            int GetPartySize();
            long GetStartDateUtc();
        }

        private int dayOffset;
        private int partySize;
        private long startDateUtc;
        private long endDateUtc;
        private List<string> stageMutatorGuids = new List<string>();
        private string villainGuid = string.Empty;
        private List<string> characterClassGuids = new List<string>();
        private List<string> trinketGuids = new List<string>();
        private List<string> bookGuids = new List<string>();

        public ActiveDailyChallenge()
        {
        }

        /// <summary>
        /// The dates are unix times in seconds; each class's trinket is at the class's index.
        /// </summary>
        public ActiveDailyChallenge(int setDayOffset, int setPartySize, long setStartDateUtc, long setEndDateUtc, List<string> setStageMutatorGuids, string setVillainGuid,
            List<string> setCharacterClassGuids, List<string> setTrinketGuids, List<string> setBookGuids)
        {
            dayOffset = setDayOffset;
            partySize = setPartySize;
            startDateUtc = setStartDateUtc;
            endDateUtc = setEndDateUtc;
            // Each list argument is copied into a new list, so the caller keeps sole use of its
            // own lists.
            stageMutatorGuids = new List<string>(setStageMutatorGuids);
            villainGuid = setVillainGuid;
            characterClassGuids = new List<string>(setCharacterClassGuids);
            trinketGuids = new List<string>(setTrinketGuids);
            bookGuids = new List<string>(setBookGuids);
        }

        public int GetPartySize() { return partySize; }
        public long GetStartDateUtc() { return startDateUtc; }

        public ActiveDailyChallenge CopyTo(ActiveDailyChallenge copyTo)
        {
            copyTo.dayOffset = dayOffset;
            copyTo.partySize = partySize;
            copyTo.startDateUtc = startDateUtc;
            copyTo.endDateUtc = endDateUtc;
            // Replaces the target's lists with fresh copies rather than refilling them, so
            // afterwards the two objects share no list.
            copyTo.stageMutatorGuids = new List<string>(stageMutatorGuids);
            copyTo.villainGuid = villainGuid;
            copyTo.characterClassGuids = new List<string>(characterClassGuids);
            copyTo.trinketGuids = new List<string>(trinketGuids);
            copyTo.bookGuids = new List<string>(bookGuids);
            return copyTo;
        }

        /// <summary>
        /// Order: day offset, party size, each date as two ints (low half, then high half), then
        /// each list as its count plus entries, with the villain CRC between the first and second
        /// lists. An empty challenge advances 1 + 1 + 2 + 2 + 1 + 1 + 1 + 1 + 1 = 11 values.
        /// </summary>
        public int GetVerifyHash(VerifyHash hash)
        {
            hash.Advance(dayOffset);
            hash.Advance(partySize);
            hash.Advance(startDateUtc);
            hash.Advance(endDateUtc);
            hash.AdvanceList(stageMutatorGuids);
            hash.Advance(villainGuid);
            hash.AdvanceList(characterClassGuids);
            hash.AdvanceList(trinketGuids);
            hash.AdvanceList(bookGuids);
            return hash.hash;
        }

        public struct FbActiveDailyChallenge : IFlatbufferObject
        {
            private Table __p;
            public ByteBuffer ByteBuffer { get { return __p.bb; } }
            public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
            public FbActiveDailyChallenge __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

            /// <summary>
            /// Slot 0 at vtable offset 4; an absent field reads as 0.
            /// </summary>
            public int PartySize { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : 0; } }

            /// <summary>
            /// Only the party size comes from the buffer; the other fields keep their initial
            /// values: zero numbers, empty lists and an empty villain id.
            /// </summary>
            public ActiveDailyChallenge UnPack() { return new ActiveDailyChallenge { partySize = this.PartySize }; }
            public static Offset<FbActiveDailyChallenge> Pack(FlatBufferBuilder builder, ActiveDailyChallenge _o, IFlatBufferContext context) {
                if (_o == null) return default(Offset<FbActiveDailyChallenge>);
                builder.StartTable(1);
                // With a default of 0, a party size of 0 is left out of the table and reads back
                // as 0 through the absent-field path.
                builder.AddInt(0, _o.partySize, 0);
                return new Offset<FbActiveDailyChallenge>(builder.EndTable());
            }
        }
    }

    /// <summary>
    /// A socket content used in the run; no reader in the tree asks what it holds.
    /// </summary>
    public sealed class UsedSocketContent : IVerifyHash, ICopyTo<UsedSocketContent>
    {
        /// <summary>
        /// There are no fields, so copying leaves the target as it was and returns it.
        /// </summary>
        public UsedSocketContent CopyTo(UsedSocketContent copyTo)
        {
            return copyTo;
        }

        /// <summary>
        /// Advances nothing and returns the hash unchanged; inside a list hashed through
        /// VerifyHash.AdvanceList, only the list count reflects these entries.
        /// </summary>
        public int GetVerifyHash(VerifyHash hash)
        {
            return hash.hash;
        }

        public struct FbUsedSocketContent : IFlatbufferObject
        {
            private Table __p;
            public ByteBuffer ByteBuffer { get { return __p.bb; } }
            public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
            public FbUsedSocketContent __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

            public UsedSocketContent UnPack() { return new UsedSocketContent(); }
            public static Offset<FbUsedSocketContent> Pack(FlatBufferBuilder builder, UsedSocketContent _o, IFlatBufferContext context) {
                if (_o == null) return default(Offset<FbUsedSocketContent>);
                // An empty table is still written, and its offset is returned.
                builder.StartTable(0);
                return new Offset<FbUsedSocketContent>(builder.EndTable());
            }
        }
    }

    /// <summary>
    /// How many times a gameplay tag was used in the stage.
    /// </summary>
    public sealed class UsedGameplayTag : IVerifyHash, ICopyTo<UsedGameplayTag>
    {
        private string gameplayTag = string.Empty;
        /// <summary>
        /// Neither constructor sets it; it starts at 0 and changes only through IncrementCount,
        /// CopyTo or UnPack.
        /// </summary>
        private int count;

        public UsedGameplayTag()
        {
        }

        public UsedGameplayTag(string setGameplayTag)
        {
            gameplayTag = setGameplayTag;
        }

        public string GetGameplayTag() { return gameplayTag; }
        public int GetCount() { return count; }
        public void IncrementCount() { count++; }

        public UsedGameplayTag CopyTo(UsedGameplayTag copyTo)
        {
            copyTo.gameplayTag = gameplayTag;
            copyTo.count = count;
            return copyTo;
        }

        /// <summary>
        /// Tag CRC, then count: from running hash h, with tag CRC c and count 2, the result is (h ×
        /// 31 + c) × 31 + 2, wrapping on overflow.
        /// </summary>
        public int GetVerifyHash(VerifyHash hash)
        {
            hash.Advance(gameplayTag);
            hash.Advance(count);
            return hash.hash;
        }

        public struct FbUsedGameplayTag : IFlatbufferObject
        {
            private Table __p;
            public ByteBuffer ByteBuffer { get { return __p.bb; } }
            public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
            public FbUsedGameplayTag __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

            public string GameplayTag { get { int o = __p.__offset(4); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
            public int Count { get { int o = __p.__offset(6); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : 0; } }

            /// <summary>
            /// The object initializer can set count because the nested struct sits inside the class
            /// and so can reach its private field.
            /// </summary>
            public UsedGameplayTag UnPack() { return new UsedGameplayTag(this.GameplayTag) { count = this.Count }; }
            public static Offset<FbUsedGameplayTag> Pack(FlatBufferBuilder builder, UsedGameplayTag _o, IFlatBufferContext context) {
                if (_o == null) return default(Offset<FbUsedGameplayTag>);
                var _gameplayTag = builder.CreateString(_o.gameplayTag);
                // Slot 1 holds the count and slot 0 the tag; a count of 0 equals the default, so
                // it is left out and reads back as 0.
                builder.StartTable(2);
                builder.AddInt(1, _o.count, 0);
                builder.AddOffset(0, _gameplayTag.Value, 0);
                return new Offset<FbUsedGameplayTag>(builder.EndTable());
            }
        }
    }

    /// <summary>
    /// What the party that started the run told the world generation; no reader in the tree asks
    /// what it holds.
    /// </summary>
    public sealed class WorldGenPartyInformation : IVerifyHash, ICopyTo<WorldGenPartyInformation>, WorldGenPartyInformation.IReadonly
    {
        /// <summary>
        /// Empty view that gives this class the same read-only interface shape as the other
        /// records.
        /// </summary>
        public interface IReadonly
        {
        }

        public WorldGenPartyInformation CopyTo(WorldGenPartyInformation copyTo)
        {
            return copyTo;
        }

        /// <summary>
        /// Returns the incoming hash untouched, as UsedSocketContent does.
        /// </summary>
        public int GetVerifyHash(VerifyHash hash)
        {
            return hash.hash;
        }

        public struct FbWorldGenPartyInformation : IFlatbufferObject
        {
            private Table __p;
            public ByteBuffer ByteBuffer { get { return __p.bb; } }
            public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
            public FbWorldGenPartyInformation __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

            public WorldGenPartyInformation UnPack() { return new WorldGenPartyInformation(); }
            public static Offset<FbWorldGenPartyInformation> Pack(FlatBufferBuilder builder, WorldGenPartyInformation _o, IFlatBufferContext context) {
                if (_o == null) return default(Offset<FbWorldGenPartyInformation>);
                builder.StartTable(0);
                return new Offset<FbWorldGenPartyInformation>(builder.EndTable());
            }
        }
    }
}
