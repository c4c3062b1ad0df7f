/*
 * Carries a player id and a season reward data id, and converts them to and from a FlatBuffers
 * table. Pack writes both strings into the builder, then
 * CreateFbClientMessageRefreshCosmeticsOwned opens a two-slot table, adds the offsets and closes
 * it. On receipt, __init binds the table to its buffer position, and UnPack copies both strings
 * into a new object made by the private constructor.
 */
using FlatBuffers;

namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// A client asks the world server to reload its cosmetics, granting a season reward first when one is named.
    /// </summary>
    public sealed class ClientMessageRefreshCosmeticsOwned
    {
        private string playerId = string.Empty;
        private string seasonRewardDataId = string.Empty;

        /// <summary>
        /// Private and the only constructor, so outside this class an instance only comes from
        /// UnPack.
        /// </summary>
        private ClientMessageRefreshCosmeticsOwned()
        {
        }

        public string GetPlayerId()
        {
            return this.playerId;
        }

        public string GetSeasonRewardDataId()
        {
            return this.seasonRewardDataId;
        }

        public struct FbClientMessageRefreshCosmeticsOwned : IFlatbufferObject
        {
            private FlatBuffers.Table __p;
            public FlatBuffers.ByteBuffer ByteBuffer { get { return __p.bb; } }
            public void __init(int _i, FlatBuffers.ByteBuffer _bb) { __p = new FlatBuffers.Table(_i, _bb); }

            public string PlayerId { get { int o = __p.__offset(4); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
            /// <summary>
            /// Slot 1 sits at vtable offset 6; when the sender left it out, this returns null, and
            /// UnPackTo stores that null.
            /// </summary>
            public string SeasonRewardDataId { get { int o = __p.__offset(6); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }

            public static FlatBuffers.Offset<FbClientMessageRefreshCosmeticsOwned> CreateFbClientMessageRefreshCosmeticsOwned(FlatBuffers.FlatBufferBuilder builder,
                FlatBuffers.StringOffset playerIdOffset = default,
                FlatBuffers.StringOffset seasonRewardDataIdOffset = default) {
                builder.StartTable(2);
                // Slot 1 goes in before slot 0; the order is free because each slot's position is
                // kept in the vtable.
                ClientMessageRefreshCosmeticsOwned.FbClientMessageRefreshCosmeticsOwned.AddSeasonRewardDataId(builder, seasonRewardDataIdOffset);
                ClientMessageRefreshCosmeticsOwned.FbClientMessageRefreshCosmeticsOwned.AddPlayerId(builder, playerIdOffset);
                return ClientMessageRefreshCosmeticsOwned.FbClientMessageRefreshCosmeticsOwned.EndFbClientMessageRefreshCosmeticsOwned(builder);
            }

            /// <summary>
            /// A zero offset, which a default StringOffset holds, matches the default and is not
            /// written.
            /// </summary>
            public static void AddPlayerId(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.StringOffset playerIdOffset) { builder.AddOffset(0, playerIdOffset.Value, 0); }
            public static void AddSeasonRewardDataId(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.StringOffset seasonRewardDataIdOffset) { builder.AddOffset(1, seasonRewardDataIdOffset.Value, 0); }
            public static FlatBuffers.Offset<FbClientMessageRefreshCosmeticsOwned> EndFbClientMessageRefreshCosmeticsOwned(FlatBuffers.FlatBufferBuilder builder) {
                int o = builder.EndTable();
                return new FlatBuffers.Offset<FbClientMessageRefreshCosmeticsOwned>(o);
            }
            public ClientMessageRefreshCosmeticsOwned UnPack() {
                var _o = new ClientMessageRefreshCosmeticsOwned();
                return this.UnPackTo(_o);
            }
            /// <summary>
            /// Overwrites both fields of the given object, so a reused object keeps nothing from an
            /// earlier message.
            /// </summary>
            public ClientMessageRefreshCosmeticsOwned UnPackTo(ClientMessageRefreshCosmeticsOwned _o) {
                _o.playerId = this.PlayerId;
                _o.seasonRewardDataId = this.SeasonRewardDataId;
                return _o;
            }
            public static FlatBuffers.Offset<FbClientMessageRefreshCosmeticsOwned> Pack(FlatBuffers.FlatBufferBuilder builder, ClientMessageRefreshCosmeticsOwned _o) {
                if (_o == null) return default(FlatBuffers.Offset<FbClientMessageRefreshCosmeticsOwned>);
                // Both strings are created before the table opens, since the builder cannot nest a
                // string inside an open table.
                var _playerId = builder.CreateString(_o.playerId);
                var _seasonRewardDataId = builder.CreateString(_o.seasonRewardDataId);
                return ClientMessageRefreshCosmeticsOwned.FbClientMessageRefreshCosmeticsOwned.CreateFbClientMessageRefreshCosmeticsOwned(builder,
                    _playerId,
                    _seasonRewardDataId);
            }
        }
    }
}
