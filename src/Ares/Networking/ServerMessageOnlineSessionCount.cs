/*
 * Carries a player id and a session count and converts them to and from a two-field FlatBuffers
 * table: field 0 is the id string and field 1 the count. Pack creates the id string first, then
 * CreateFbServerMessageOnlineSessionCount opens a two-slot table, adds the count and the id, and
 * closes it. A reader calls __init, then UnPack copies both fields into a new instance, whose
 * getters return them.
 */
using FlatBuffers;

namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// The world server tells a client how many online sessions its player has had.
    /// </summary>
    public sealed class ServerMessageOnlineSessionCount
    {
        private string playerId = string.Empty;
        private int sessionCount;

        private ServerMessageOnlineSessionCount()
        {
        }

        public ServerMessageOnlineSessionCount(string playerId, int sessionCount)
        {
            this.playerId = playerId;
            this.sessionCount = sessionCount;
        }

        public string GetPlayerId()
        {
            return this.playerId;
        }

        public int GetSessionCount()
        {
            return this.sessionCount;
        }

        public struct FbServerMessageOnlineSessionCount : IFlatbufferObject
        {
            private FlatBuffers.Table __p;
            public FlatBuffers.ByteBuffer ByteBuffer { get { return __p.bb; } }
            public void __init(int _i, FlatBuffers.ByteBuffer _bb) { __p = new FlatBuffers.Table(_i, _bb); }

            /// <summary>
            /// Slot 4 holds field 0. If it is missing this reads null, which UnPackTo stores as the
            /// player id.
            /// </summary>
            public string PlayerId { get { int o = __p.__offset(4); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
            /// <summary>
            /// Slot 6 holds field 1, and if it is missing this reads 0. AddSessionCount uses 0 as
            /// the default, so unless defaults are forced a count of 0 is not written and comes
            /// back as 0 through this branch, while a count of 3 is stored and read back as 3.
            /// </summary>
            public int SessionCount { get { int o = __p.__offset(6); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }

            public static FlatBuffers.Offset<FbServerMessageOnlineSessionCount> CreateFbServerMessageOnlineSessionCount(FlatBuffers.FlatBufferBuilder builder,
                FlatBuffers.StringOffset playerIdOffset = default,
                int sessionCount = 0) {
                builder.StartTable(2);
                // The count is added before the id even though the id is field 0. The order of Add
                // calls doesn't matter to readers, who find each field through its slot in the
                // vtable.
                ServerMessageOnlineSessionCount.FbServerMessageOnlineSessionCount.AddSessionCount(builder, sessionCount);
                ServerMessageOnlineSessionCount.FbServerMessageOnlineSessionCount.AddPlayerId(builder, playerIdOffset);
                return ServerMessageOnlineSessionCount.FbServerMessageOnlineSessionCount.EndFbServerMessageOnlineSessionCount(builder);
            }

            public static void AddPlayerId(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.StringOffset playerIdOffset) { builder.AddOffset(0, playerIdOffset.Value, 0); }
            public static void AddSessionCount(FlatBuffers.FlatBufferBuilder builder, int sessionCount) { builder.AddInt(1, sessionCount, 0); }
            public static FlatBuffers.Offset<FbServerMessageOnlineSessionCount> EndFbServerMessageOnlineSessionCount(FlatBuffers.FlatBufferBuilder builder) {
                int o = builder.EndTable();
                return new FlatBuffers.Offset<FbServerMessageOnlineSessionCount>(o);
            }
            public ServerMessageOnlineSessionCount UnPack() {
                var _o = new ServerMessageOnlineSessionCount();
                return this.UnPackTo(_o);
            }
            public ServerMessageOnlineSessionCount UnPackTo(ServerMessageOnlineSessionCount _o) {
                _o.playerId = this.PlayerId;
                _o.sessionCount = this.SessionCount;
                return _o;
            }
            public static FlatBuffers.Offset<FbServerMessageOnlineSessionCount> Pack(FlatBuffers.FlatBufferBuilder builder, ServerMessageOnlineSessionCount _o) {
                if (_o == null) return default(FlatBuffers.Offset<FbServerMessageOnlineSessionCount>);
                // Created before the table starts, because the builder can't create a string
                // inside an open table.
                var _playerId = builder.CreateString(_o.playerId);
                return ServerMessageOnlineSessionCount.FbServerMessageOnlineSessionCount.CreateFbServerMessageOnlineSessionCount(builder,
                    _playerId,
                    _o.sessionCount);
            }
        }
    }
}
