/*
 * Carries a client's session, player and character ids, its version, two display names, two byte
 * blobs, a flag and a 64-bit time value, and converts them to and from a FlatBuffers table. Pack
 * first writes the six strings and two byte vectors into the builder, then CreateFbClientProps
 * opens a ten-slot table, adds every field and closes it. On receipt, __init binds the table to
 * its buffer position, and UnPack copies each field into a new object, with UnPackTo turning any
 * absent string or vector into an empty one.
 */
using System;
using FlatBuffers;

namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// What a client sends the world server first: who it is, its version and its saves.
    /// </summary>
    public sealed class ClientProps
    {
        /// <summary>
        /// Each string and byte array starts empty rather than null, and UnPackTo keeps it that way
        /// by falling back to empty values.
        /// </summary>
        private string playerSessionId = string.Empty;
        private string playerId = string.Empty;
        private string characterId = string.Empty;
        private string clientVersion = string.Empty;
        private string characterDisplayName = string.Empty;
        private string playerDisplayName = string.Empty;
        private byte[] saveGameFileBytes = Array.Empty<byte>();
        private bool forceSaveGame;
        private byte[] playerSaveFileBytes = Array.Empty<byte>();
        private long clientTimeUtcSecs;

        /// <summary>
        /// Private and the only constructor, so outside this class instances come from UnPack.
        /// </summary>
        private ClientProps()
        {
        }

        public string GetPlayerSessionId()
        {
            return this.playerSessionId;
        }

        public string GetPlayerId()
        {
            return this.playerId;
        }

        public string GetCharacterId()
        {
            return this.characterId;
        }

        public string GetClientVersion()
        {
            return this.clientVersion;
        }

        public string GetCharacterDisplayName()
        {
            return this.characterDisplayName;
        }

        public string GetPlayerDisplayName()
        {
            return this.playerDisplayName;
        }

        public byte[] GetSaveGameFileBytes()
        {
            return this.saveGameFileBytes;
        }

        public bool IsForceSaveGame()
        {
            return this.forceSaveGame;
        }

        public byte[] GetPlayerSaveFileBytes()
        {
            return this.playerSaveFileBytes;
        }

        public long GetClientTimeUtcSecs()
        {
            return this.clientTimeUtcSecs;
        }

        public struct FbClientProps : IFlatbufferObject
        {
            private FlatBuffers.Table __p;
            public FlatBuffers.ByteBuffer ByteBuffer { get { return __p.bb; } }
            public void __init(int _i, FlatBuffers.ByteBuffer _bb) { __p = new FlatBuffers.Table(_i, _bb); }

            /// <summary>
            /// String slots 0 to 5 sit at vtable offsets 4 to 14, two apart; a missing string
            /// returns null.
            /// </summary>
            public string PlayerSessionId { get { int o = __p.__offset(4); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
            public string PlayerId { get { int o = __p.__offset(6); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
            public string CharacterId { get { int o = __p.__offset(8); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
            public string ClientVersion { get { int o = __p.__offset(10); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
            public string CharacterDisplayName { get { int o = __p.__offset(12); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
            public string PlayerDisplayName { get { int o = __p.__offset(14); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
            /// <summary>
            /// Slot 6 sits at offset 16; this returns the bytes as an array, or null when the field
            /// is absent.
            /// </summary>
            public byte[] GetSaveGameFileBytesArray() { return __p.__vector_as_array<byte>(16); }
            /// <summary>
            /// Slot 7 at offset 18 is one byte; any nonzero byte reads as true, and an absent slot
            /// reads as false.
            /// </summary>
            public bool ForceSaveGame { get { int o = __p.__offset(18); return o != 0 ? 0 != __p.bb.Get(o + __p.bb_pos) : (bool)false; } }
            public byte[] GetPlayerSaveFileBytesArray() { return __p.__vector_as_array<byte>(20); }
            /// <summary>
            /// Slot 9 at offset 22 is read as 8 bytes; an absent slot reads as 0.
            /// </summary>
            public long ClientTimeUtcSecs { get { int o = __p.__offset(22); return o != 0 ? __p.bb.GetLong(o + __p.bb_pos) : (long)0; } }

            public static FlatBuffers.Offset<FbClientProps> CreateFbClientProps(FlatBuffers.FlatBufferBuilder builder,
                FlatBuffers.StringOffset playerSessionIdOffset = default,
                FlatBuffers.StringOffset playerIdOffset = default,
                FlatBuffers.StringOffset characterIdOffset = default,
                FlatBuffers.StringOffset clientVersionOffset = default,
                FlatBuffers.StringOffset characterDisplayNameOffset = default,
                FlatBuffers.StringOffset playerDisplayNameOffset = default,
                FlatBuffers.VectorOffset saveGameFileBytesOffset = default,
                bool forceSaveGame = false,
                FlatBuffers.VectorOffset playerSaveFileBytesOffset = default,
                long clientTimeUtcSecs = 0) {
                // Fields are added widest first: the 8-byte long, then the 4-byte offsets from
                // slot 8 down to 0, then the 1-byte bool, which lets the builder align them with
                // little padding; readers find each slot through the vtable, so the order does not
                // change the result.
                builder.StartTable(10);
                ClientProps.FbClientProps.AddClientTimeUtcSecs(builder, clientTimeUtcSecs);
                ClientProps.FbClientProps.AddPlayerSaveFileBytes(builder, playerSaveFileBytesOffset);
                ClientProps.FbClientProps.AddSaveGameFileBytes(builder, saveGameFileBytesOffset);
                ClientProps.FbClientProps.AddPlayerDisplayName(builder, playerDisplayNameOffset);
                ClientProps.FbClientProps.AddCharacterDisplayName(builder, characterDisplayNameOffset);
                ClientProps.FbClientProps.AddClientVersion(builder, clientVersionOffset);
                ClientProps.FbClientProps.AddCharacterId(builder, characterIdOffset);
                ClientProps.FbClientProps.AddPlayerId(builder, playerIdOffset);
                ClientProps.FbClientProps.AddPlayerSessionId(builder, playerSessionIdOffset);
                ClientProps.FbClientProps.AddForceSaveGame(builder, forceSaveGame);
                return ClientProps.FbClientProps.EndFbClientProps(builder);
            }

            /// <summary>
            /// Each Add method writes into the table opened by StartTable, so it must be called
            /// between StartTable and EndFbClientProps.
            /// </summary>
            public static void AddPlayerSessionId(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.StringOffset playerSessionIdOffset) { builder.AddOffset(0, playerSessionIdOffset.Value, 0); }
            public static void AddPlayerId(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.StringOffset playerIdOffset) { builder.AddOffset(1, playerIdOffset.Value, 0); }
            public static void AddCharacterId(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.StringOffset characterIdOffset) { builder.AddOffset(2, characterIdOffset.Value, 0); }
            public static void AddClientVersion(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.StringOffset clientVersionOffset) { builder.AddOffset(3, clientVersionOffset.Value, 0); }
            public static void AddCharacterDisplayName(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.StringOffset characterDisplayNameOffset) { builder.AddOffset(4, characterDisplayNameOffset.Value, 0); }
            public static void AddPlayerDisplayName(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.StringOffset playerDisplayNameOffset) { builder.AddOffset(5, playerDisplayNameOffset.Value, 0); }
            public static void AddSaveGameFileBytes(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.VectorOffset saveGameFileBytesOffset) { builder.AddOffset(6, saveGameFileBytesOffset.Value, 0); }
            /// <summary>
            /// Starts a vector of 1-byte elements with 1-byte alignment, copies the whole array in
            /// and returns its offset; like strings, this must run before the table is started.
            /// </summary>
            public static FlatBuffers.VectorOffset CreateSaveGameFileBytesVectorBlock(FlatBuffers.FlatBufferBuilder builder, byte[] data) { builder.StartVector(1, data.Length, 1); builder.Add(data); return builder.EndVector(); }
            /// <summary>
            /// false equals the default and is not written, so only true takes space in the table.
            /// </summary>
            public static void AddForceSaveGame(FlatBuffers.FlatBufferBuilder builder, bool forceSaveGame) { builder.AddBool(7, forceSaveGame, false); }
            public static void AddPlayerSaveFileBytes(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.VectorOffset playerSaveFileBytesOffset) { builder.AddOffset(8, playerSaveFileBytesOffset.Value, 0); }
            public static FlatBuffers.VectorOffset CreatePlayerSaveFileBytesVectorBlock(FlatBuffers.FlatBufferBuilder builder, byte[] data) { builder.StartVector(1, data.Length, 1); builder.Add(data); return builder.EndVector(); }
            /// <summary>
            /// A value of 0 is not written and reads back as 0.
            /// </summary>
            public static void AddClientTimeUtcSecs(FlatBuffers.FlatBufferBuilder builder, long clientTimeUtcSecs) { builder.AddLong(9, clientTimeUtcSecs, 0); }
            /// <summary>
            /// Closes the table opened in CreateFbClientProps and wraps the returned position as a
            /// typed offset.
            /// </summary>
            public static FlatBuffers.Offset<FbClientProps> EndFbClientProps(FlatBuffers.FlatBufferBuilder builder) {
                int o = builder.EndTable();
                return new FlatBuffers.Offset<FbClientProps>(o);
            }
            public ClientProps UnPack() {
                var _o = new ClientProps();
                return this.UnPackTo(_o);
            }
            /// <summary>
            /// Works on an object from the private constructor or a reused one; every field is
            /// overwritten, and the bool and long fall back to false and 0 in their getters when
            /// their slots are absent.
            /// </summary>
            public ClientProps UnPackTo(ClientProps _o) {
                _o.playerSessionId = this.PlayerSessionId ?? string.Empty;
                _o.playerId = this.PlayerId ?? string.Empty;
                _o.characterId = this.CharacterId ?? string.Empty;
                _o.clientVersion = this.ClientVersion ?? string.Empty;
                _o.characterDisplayName = this.CharacterDisplayName ?? string.Empty;
                _o.playerDisplayName = this.PlayerDisplayName ?? string.Empty;
                _o.saveGameFileBytes = this.GetSaveGameFileBytesArray() ?? Array.Empty<byte>();
                _o.forceSaveGame = this.ForceSaveGame;
                _o.playerSaveFileBytes = this.GetPlayerSaveFileBytesArray() ?? Array.Empty<byte>();
                _o.clientTimeUtcSecs = this.ClientTimeUtcSecs;
                return _o;
            }
            public static FlatBuffers.Offset<FbClientProps> Pack(FlatBuffers.FlatBufferBuilder builder, ClientProps _o) {
                // A null object returns the default offset and writes nothing.
                if (_o == null) return default(FlatBuffers.Offset<FbClientProps>);
                // Strings are written before the table opens, since the builder cannot nest them
                // inside an open table.
                var _playerSessionId = builder.CreateString(_o.playerSessionId);
                var _playerId = builder.CreateString(_o.playerId);
                var _characterId = builder.CreateString(_o.characterId);
                var _clientVersion = builder.CreateString(_o.clientVersion);
                var _characterDisplayName = builder.CreateString(_o.characterDisplayName);
                var _playerDisplayName = builder.CreateString(_o.playerDisplayName);
                // A null array gives a default VectorOffset of 0, which AddOffset then skips,
                // leaving the slot absent; an empty array instead writes a zero-length vector,
                // which UnPackTo reads back as an empty array.
                var _saveGameFileBytes = _o.saveGameFileBytes == null ? default(FlatBuffers.VectorOffset) : ClientProps.FbClientProps.CreateSaveGameFileBytesVectorBlock(builder, _o.saveGameFileBytes);
                var _playerSaveFileBytes = _o.playerSaveFileBytes == null ? default(FlatBuffers.VectorOffset) : ClientProps.FbClientProps.CreatePlayerSaveFileBytesVectorBlock(builder, _o.playerSaveFileBytes);
                return ClientProps.FbClientProps.CreateFbClientProps(builder,
                    _playerSessionId,
                    _playerId,
                    _characterId,
                    _clientVersion,
                    _characterDisplayName,
                    _playerDisplayName,
                    _saveGameFileBytes,
                    _o.forceSaveGame,
                    _playerSaveFileBytes,
                    _o.clientTimeUtcSecs);
            }
        }
    }
}
