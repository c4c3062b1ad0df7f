/*
 * Carries a save game hash, a save game id and a frame number as three ints, and converts them to
 * and from a FlatBuffers table. Pack passes the ints straight to
 * CreateFbClientMessageSetLatestSaveGame, which needs no strings or vectors and so writes the
 * whole table in one pass. UnPack reads each int back into a new object made by the private
 * constructor.
 */
using FlatBuffers;

namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// A client asks the world server to keep the save game of a frame as its latest.
    /// </summary>
    public sealed class ClientMessageSetLatestSaveGame
    {
        private int saveGameHash;
        private int saveGameId;
        private int frame;

        /// <summary>
        /// Private and the only constructor, so outside this class instances only come from UnPack.
        /// </summary>
        private ClientMessageSetLatestSaveGame()
        {
        }

        public int GetSaveGameHash()
        {
            return this.saveGameHash;
        }

        public int GetSaveGameId()
        {
            return this.saveGameId;
        }

        public int GetFrame()
        {
            return this.frame;
        }

        public struct FbClientMessageSetLatestSaveGame : IFlatbufferObject
        {
            private FlatBuffers.Table __p;
            public FlatBuffers.ByteBuffer ByteBuffer { get { return __p.bb; } }
            public void __init(int _i, FlatBuffers.ByteBuffer _bb) { __p = new FlatBuffers.Table(_i, _bb); }

            /// <summary>
            /// Slots 0, 1 and 2 sit at vtable offsets 4, 6 and 8; each missing slot reads as 0.
            /// </summary>
            public int SaveGameHash { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
            public int SaveGameId { get { int o = __p.__offset(6); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
            public int Frame { get { int o = __p.__offset(8); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }

            public static FlatBuffers.Offset<FbClientMessageSetLatestSaveGame> CreateFbClientMessageSetLatestSaveGame(FlatBuffers.FlatBufferBuilder builder,
                int saveGameHash = 0,
                int saveGameId = 0,
                int frame = 0) {
                // Three slots, added from last to first; the order does not matter to readers, who
                // find each slot through the vtable.
                builder.StartTable(3);
                ClientMessageSetLatestSaveGame.FbClientMessageSetLatestSaveGame.AddFrame(builder, frame);
                ClientMessageSetLatestSaveGame.FbClientMessageSetLatestSaveGame.AddSaveGameId(builder, saveGameId);
                ClientMessageSetLatestSaveGame.FbClientMessageSetLatestSaveGame.AddSaveGameHash(builder, saveGameHash);
                return ClientMessageSetLatestSaveGame.FbClientMessageSetLatestSaveGame.EndFbClientMessageSetLatestSaveGame(builder);
            }

            /// <summary>
            /// Values equal to 0 are not written: a frame of 0 leaves slot 2 absent, and the Frame
            /// getter then finds offset 0 and returns 0, so the value still round-trips.
            /// </summary>
            public static void AddSaveGameHash(FlatBuffers.FlatBufferBuilder builder, int saveGameHash) { builder.AddInt(0, saveGameHash, 0); }
            public static void AddSaveGameId(FlatBuffers.FlatBufferBuilder builder, int saveGameId) { builder.AddInt(1, saveGameId, 0); }
            public static void AddFrame(FlatBuffers.FlatBufferBuilder builder, int frame) { builder.AddInt(2, frame, 0); }
            public static FlatBuffers.Offset<FbClientMessageSetLatestSaveGame> EndFbClientMessageSetLatestSaveGame(FlatBuffers.FlatBufferBuilder builder) {
                int o = builder.EndTable();
                return new FlatBuffers.Offset<FbClientMessageSetLatestSaveGame>(o);
            }
            public ClientMessageSetLatestSaveGame UnPack() {
                var _o = new ClientMessageSetLatestSaveGame();
                return this.UnPackTo(_o);
            }
            /// <summary>
            /// Copies all three ints into the given object, replacing whatever it held.
            /// </summary>
            public ClientMessageSetLatestSaveGame UnPackTo(ClientMessageSetLatestSaveGame _o) {
                _o.saveGameHash = this.SaveGameHash;
                _o.saveGameId = this.SaveGameId;
                _o.frame = this.Frame;
                return _o;
            }
            public static FlatBuffers.Offset<FbClientMessageSetLatestSaveGame> Pack(FlatBuffers.FlatBufferBuilder builder, ClientMessageSetLatestSaveGame _o) {
                // A null object gives the default offset rather than a table of zeros.
                if (_o == null) return default(FlatBuffers.Offset<FbClientMessageSetLatestSaveGame>);
                return ClientMessageSetLatestSaveGame.FbClientMessageSetLatestSaveGame.CreateFbClientMessageSetLatestSaveGame(builder,
                    _o.saveGameHash,
                    _o.saveGameId,
                    _o.frame);
            }
        }
    }
}
