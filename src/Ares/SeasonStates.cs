/*
 * Holds the season records of a player: rewards granted but still pending, rewards claimed, the
 * progress level in a season, and the level reached in past seasons. All four classes follow one
 * pattern. A parameterless constructor leaves empty strings and zero, and a value constructor
 * takes the fields. CopyTo overwrites another instance's fields. GetVerifyHash feeds every field
 * into a shared VerifyHash in a fixed order. A nested FlatBuffers struct has UnPack, which
 * rebuilds the class from a buffer, and Pack, which writes the class's fields into a builder.
 */
using FlatBuffers;

namespace LansaLix.Ares
{
    /// <summary>
    /// A season reward granted in the world and not yet confirmed by the backend. Its transaction
    /// guid names the grant: one per season and reward.
    /// </summary>
    public sealed class PendingSeasonReward : IVerifyHash, ICopyTo<PendingSeasonReward>, PendingSeasonReward.IReadonly
    {
        public interface IReadonly
        {
            string GetSeasonDataGuid();
            string GetSeasonRewardDataGuid();
            string GetTransactionGuid();
        }

        /// <summary>
        /// Both guids start empty, not null, so a default-built reward copies, hashes and packs
        /// empty strings.
        /// </summary>
        private string seasonDataGuid = string.Empty;
        private string seasonRewardDataGuid = string.Empty;

        public PendingSeasonReward()
        {
        }

        /// <summary>
        /// There is no null check here, so a null argument is stored as null. UnPack passes null
        /// when a field is absent from the buffer.
        /// </summary>
        public PendingSeasonReward(string setSeasonDataGuid, string setSeasonRewardDataGuid)
        {
            seasonDataGuid = setSeasonDataGuid;
            seasonRewardDataGuid = setSeasonRewardDataGuid;
        }

        public string GetSeasonDataGuid() { return seasonDataGuid; }
        public string GetSeasonRewardDataGuid() { return seasonRewardDataGuid; }
        /// <summary>
        /// Built on each call from the two guids: season "S" and reward "R" give "S:R". It is
        /// neither stored nor packed, so it always follows the current guids.
        /// </summary>
        public string GetTransactionGuid() { return seasonDataGuid + ":" + seasonRewardDataGuid; }

        /// <summary>
        /// Overwrites copyTo's fields and returns it, so the caller picks the target instance and
        /// can use the result inline. Strings are immutable, so sharing the references is enough.
        /// </summary>
        public PendingSeasonReward CopyTo(PendingSeasonReward copyTo)
        {
            copyTo.seasonDataGuid = seasonDataGuid;
            copyTo.seasonRewardDataGuid = seasonRewardDataGuid;
            return copyTo;
        }

        /// <summary>
        /// Season guid first, then reward guid. The order of the Advance calls shapes the result,
        /// so swapping them would change the hash of the same state.
        /// </summary>
        public int GetVerifyHash(VerifyHash hash)
        {
            hash.Advance(seasonDataGuid);
            hash.Advance(seasonRewardDataGuid);
            return hash.hash;
        }

        public struct FbPendingSeasonReward : IFlatbufferObject
        {
            private Table __p;
            public ByteBuffer ByteBuffer { get { return __p.bb; } }
            public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
            public FbPendingSeasonReward __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

            /// <summary>
            /// Slot 0 is read at vtable offset 4 and slot 1 at offset 6 (4 plus 2 per slot). A zero
            /// offset means the field was never written, and the reader then returns null, not the
            /// class's empty default.
            /// </summary>
            public string SeasonDataGuid { get { int o = __p.__offset(4); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
            public string SeasonRewardDataGuid { get { int o = __p.__offset(6); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }

            /// <summary>
            /// A missing field unpacks as a null guid, so an unpacked object can differ from one
            /// built by the parameterless constructor.
            /// </summary>
            public PendingSeasonReward UnPack() { return new PendingSeasonReward(this.SeasonDataGuid, this.SeasonRewardDataGuid); }
            public static Offset<FbPendingSeasonReward> Pack(FlatBufferBuilder builder, PendingSeasonReward _o, IFlatBufferContext context) {
                // A null object writes nothing and returns the default offset of 0.
                if (_o == null) return default(Offset<FbPendingSeasonReward>);
                // The strings are created before StartTable because FlatBuffers cannot build other
                // objects while a table is open. The table then refers to the strings by offset.
                var _seasonDataGuid = builder.CreateString(_o.seasonDataGuid);
                var _seasonRewardDataGuid = builder.CreateString(_o.seasonRewardDataGuid);
                builder.StartTable(2);
                // The slot number, not the order of these Add calls, decides which field is which,
                // so slot 1 being added first is harmless.
                builder.AddOffset(1, _seasonRewardDataGuid.Value, 0);
                builder.AddOffset(0, _seasonDataGuid.Value, 0);
                return new Offset<FbPendingSeasonReward>(builder.EndTable());
            }
        }
    }

    /// <summary>
    /// A season reward the player has claimed.
    /// </summary>
    public sealed class ClaimedSeasonReward : IVerifyHash, ICopyTo<ClaimedSeasonReward>, ClaimedSeasonReward.IReadonly
    {
        public interface IReadonly
        {
            string GetSeasonRewardDataGuid();
        }

        /// <summary>
        /// Starts empty, not null. This single field is the whole state that CopyTo, GetVerifyHash
        /// and Pack carry.
        /// </summary>
        private string seasonRewardDataGuid = string.Empty;

        public ClaimedSeasonReward()
        {
        }

        public ClaimedSeasonReward(string setSeasonRewardDataGuid)
        {
            seasonRewardDataGuid = setSeasonRewardDataGuid;
        }

        public string GetSeasonRewardDataGuid() { return seasonRewardDataGuid; }

        public ClaimedSeasonReward CopyTo(ClaimedSeasonReward copyTo)
        {
            copyTo.seasonRewardDataGuid = seasonRewardDataGuid;
            return copyTo;
        }

        public int GetVerifyHash(VerifyHash hash)
        {
            hash.Advance(seasonRewardDataGuid);
            return hash.hash;
        }

        public struct FbClaimedSeasonReward : IFlatbufferObject
        {
            private Table __p;
            public ByteBuffer ByteBuffer { get { return __p.bb; } }
            public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
            public FbClaimedSeasonReward __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

            /// <summary>
            /// An absent slot 0 yields null, and UnPack passes that null straight to the
            /// constructor.
            /// </summary>
            public string SeasonRewardDataGuid { get { int o = __p.__offset(4); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }

            public ClaimedSeasonReward UnPack() { return new ClaimedSeasonReward(this.SeasonRewardDataGuid); }
            public static Offset<FbClaimedSeasonReward> Pack(FlatBufferBuilder builder, ClaimedSeasonReward _o, IFlatBufferContext context) {
                if (_o == null) return default(Offset<FbClaimedSeasonReward>);
                var _seasonRewardDataGuid = builder.CreateString(_o.seasonRewardDataGuid);
                builder.StartTable(1);
                builder.AddOffset(0, _seasonRewardDataGuid.Value, 0);
                return new Offset<FbClaimedSeasonReward>(builder.EndTable());
            }
        }
    }

    /// <summary>
    /// The reward level the player has reached in one season.
    /// </summary>
    public sealed class SeasonProgress : IVerifyHash, ICopyTo<SeasonProgress>, SeasonProgress.IReadonly
    {
        public interface IReadonly
        {
            string GetSeasonDataGuid();
            int GetSeasonProgressLevel();
        }

        private string seasonDataGuid = string.Empty;
        /// <summary>
        /// Starts at 0 with the parameterless constructor.
        /// </summary>
        private int seasonProgressLevel;

        public SeasonProgress()
        {
        }

        public SeasonProgress(string setSeasonDataGuid, int setSeasonProgressLevel)
        {
            seasonDataGuid = setSeasonDataGuid;
            seasonProgressLevel = setSeasonProgressLevel;
        }

        public string GetSeasonDataGuid() { return seasonDataGuid; }
        public int GetSeasonProgressLevel() { return seasonProgressLevel; }
        /// <summary>
        /// The setter and the increment below do no bounds checks. A negative amount lowers the
        /// level, and nothing stops it going below zero.
        /// </summary>
        public void SetSeasonProgressLevel(int setSeasonProgressLevel) { seasonProgressLevel = setSeasonProgressLevel; }
        public void IncrementSeasonProgressLevel(int amount) { seasonProgressLevel += amount; }

        public SeasonProgress CopyTo(SeasonProgress copyTo)
        {
            copyTo.seasonDataGuid = seasonDataGuid;
            copyTo.seasonProgressLevel = seasonProgressLevel;
            return copyTo;
        }

        /// <summary>
        /// Hashes the guid first, then the level. Reordering the calls changes the hash for the
        /// same state.
        /// </summary>
        public int GetVerifyHash(VerifyHash hash)
        {
            hash.Advance(seasonDataGuid);
            hash.Advance(seasonProgressLevel);
            return hash.hash;
        }

        public struct FbSeasonProgress : IFlatbufferObject
        {
            private Table __p;
            public ByteBuffer ByteBuffer { get { return __p.bb; } }
            public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
            public FbSeasonProgress __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

            public string SeasonDataGuid { get { int o = __p.__offset(4); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
            /// <summary>
            /// An absent slot reads as 0, the same default Pack uses. So a level of 0 survives a
            /// round trip even if the builder leaves the field out.
            /// </summary>
            public int SeasonProgressLevel { get { int o = __p.__offset(6); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : 0; } }

            public SeasonProgress UnPack() { return new SeasonProgress(this.SeasonDataGuid, this.SeasonProgressLevel); }
            public static Offset<FbSeasonProgress> Pack(FlatBufferBuilder builder, SeasonProgress _o, IFlatBufferContext context) {
                if (_o == null) return default(Offset<FbSeasonProgress>);
                var _seasonDataGuid = builder.CreateString(_o.seasonDataGuid);
                builder.StartTable(2);
                // The builder may skip a scalar equal to its default 0. The reader's fallback to 0
                // then restores it.
                builder.AddInt(1, _o.seasonProgressLevel, 0);
                builder.AddOffset(0, _seasonDataGuid.Value, 0);
                return new Offset<FbSeasonProgress>(builder.EndTable());
            }
        }
    }

    /// <summary>
    /// The level the player reached in a season, recorded once per season.
    /// </summary>
    public sealed class SeasonLevelHistoryEntry : IVerifyHash, ICopyTo<SeasonLevelHistoryEntry>, SeasonLevelHistoryEntry.IReadonly
    {
        public interface IReadonly
        {
            string GetSeasonDataGuid();
            int GetSeasonLevel();
        }

        private string seasonDataGuid = string.Empty;
        /// <summary>
        /// Neither field has a setter, so after construction only CopyTo changes them.
        /// </summary>
        private int seasonLevel;

        public SeasonLevelHistoryEntry()
        {
        }

        public SeasonLevelHistoryEntry(string setSeasonDataGuid, int setSeasonLevel)
        {
            seasonDataGuid = setSeasonDataGuid;
            seasonLevel = setSeasonLevel;
        }

        public string GetSeasonDataGuid() { return seasonDataGuid; }
        public int GetSeasonLevel() { return seasonLevel; }

        public SeasonLevelHistoryEntry CopyTo(SeasonLevelHistoryEntry copyTo)
        {
            copyTo.seasonDataGuid = seasonDataGuid;
            copyTo.seasonLevel = seasonLevel;
            return copyTo;
        }

        public int GetVerifyHash(VerifyHash hash)
        {
            // Guid first, then level, the same order SeasonProgress uses for its two fields.
            hash.Advance(seasonDataGuid);
            hash.Advance(seasonLevel);
            return hash.hash;
        }

        public struct FbSeasonLevelHistoryEntry : IFlatbufferObject
        {
            private Table __p;
            public ByteBuffer ByteBuffer { get { return __p.bb; } }
            public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
            public FbSeasonLevelHistoryEntry __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

            public string SeasonDataGuid { get { int o = __p.__offset(4); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
            public int SeasonLevel { get { int o = __p.__offset(6); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : 0; } }

            public SeasonLevelHistoryEntry UnPack() { return new SeasonLevelHistoryEntry(this.SeasonDataGuid, this.SeasonLevel); }
            public static Offset<FbSeasonLevelHistoryEntry> Pack(FlatBufferBuilder builder, SeasonLevelHistoryEntry _o, IFlatBufferContext context) {
                if (_o == null) return default(Offset<FbSeasonLevelHistoryEntry>);
                var _seasonDataGuid = builder.CreateString(_o.seasonDataGuid);
                builder.StartTable(2);
                // The layout matches FbSeasonProgress: the guid string in slot 0 and the int in
                // slot 1, with default 0.
                builder.AddInt(1, _o.seasonLevel, 0);
                builder.AddOffset(0, _seasonDataGuid.Value, 0);
                return new Offset<FbSeasonLevelHistoryEntry>(builder.EndTable());
            }
        }
    }
}
