/*
 * Holds the synced state of one placed stage chunk and its onward connections, and moves that
 * state between three forms: a copy into a reused instance (CopyTo), a running verify hash
 * (GetVerifyHash), and FlatBuffers data (Pack and UnPack on the nested types). Connections are
 * small value structs stored inline in vectors, while the chunk is a table whose slot numbers 0 to
 * 8 in Pack must match the reader's vtable offsets. A field left out of any of these four methods
 * is lost on copy or serialization, or goes unchecked by the hash.
 */
using System.Collections.Generic;
using FlatBuffers;

namespace LansaLix.Ares
{
    /// <summary>
    /// The way a connection leads out of a chunk; the values are authored as numbers.
    /// </summary>
    public enum StageWalkDirection : byte
    {
    }

    /// <summary>
    /// A bridge or chunk that a chunk leads to, and the way it leads there.
    /// </summary>
    public readonly struct ActiveStageChunkConnection : IVerifyHash
    {
        private readonly EntityHandle entityHandle;
        /// <summary>
        /// Stored as a single byte, both here and in the packed struct.
        /// </summary>
        private readonly StageWalkDirection direction;

        public ActiveStageChunkConnection(EntityHandle setEntityHandle, StageWalkDirection setDirection)
        {
            entityHandle = setEntityHandle;
            direction = setDirection;
        }

        /// <summary>
        /// The direction is widened to int before it is fed to the hash, after the handle.
        /// </summary>
        public int GetVerifyHash(VerifyHash hash)
        {
            hash.Advance(entityHandle);
            hash.Advance((int)direction);
            return hash.hash;
        }

        /// <summary>
        /// Fixed-size 8-byte inline struct: the entity id, then the direction byte and padding.
        /// </summary>
        public struct FbActiveStageChunkConnection : IFlatbufferObject
        {
            private Struct __p;
            public ByteBuffer ByteBuffer { get { return __p.bb; } }
            public void __init(int _i, ByteBuffer _bb) { __p = new Struct(_i, _bb); }
            public FbActiveStageChunkConnection __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

            /// <summary>
            /// Reads the entity id as the int at byte 0 and the direction as the byte at byte 4;
            /// bytes 5 to 7 are padding.
            /// </summary>
            public ActiveStageChunkConnection UnPack() { return new ActiveStageChunkConnection(new EntityHandle(__p.bb.GetInt(__p.bb_pos)), (StageWalkDirection)__p.bb.Get(__p.bb_pos + 4)); }
            public static Offset<FbActiveStageChunkConnection> Pack(FlatBufferBuilder builder, ActiveStageChunkConnection _o, IFlatBufferContext context) {
                // Aligns to 4 and reserves 8 bytes. The builder writes backwards, so padding, then
                // the direction, then the id gives id 7 and direction 2 the little-endian bytes 07
                // 00 00 00 02 00 00 00, the layout UnPack reads.
                builder.Prep(4, 8);
                builder.Pad(3);
                builder.PutByte((byte)_o.direction);
                builder.PutInt(_o.entityHandle.id);
                // When called from CreateConnectionsVector this offset is discarded, since the
                // struct lives inline in the vector.
                return new Offset<FbActiveStageChunkConnection>(builder.Offset);
            }
        }
    }

    /// <summary>
    /// A chunk placed in the current stage: how it connects onward, whether it and its outgoing
    /// connections are unlocked, its layers, gameplay tag and whether a chunk choice was made on it.
    /// </summary>
    public sealed class ActiveStageChunk : IVerifyHash, ICopyTo<ActiveStageChunk>
    {
        private EntityHandle entityHandle;
        /// <summary>
        /// Both lists start empty, so parameterless instances made by UnPack or used as CopyTo
        /// targets can be added to straight away.
        /// </summary>
        private List<ActiveStageChunkConnection> outgoingBridges = new List<ActiveStageChunkConnection>();
        private List<ActiveStageChunkConnection> outgoingChunks = new List<ActiveStageChunkConnection>();
        private bool isUnlocked;
        private bool areOutgoingConnectionsUnlocked;
        /// <summary>
        /// A parameterless chunk starts at -1; Pack writes it because it differs from the table
        /// default 0, so -1 survives a round trip.
        /// </summary>
        private int relativeLayer = -1;
        private int absoluteLayer;
        /// <summary>
        /// Empty rather than null, so Pack writes a real string and UnPack gives back an empty
        /// string, not null.
        /// </summary>
        private string gameplayTag = string.Empty;
        private bool chunkChoiceMadeOnThisChunk;

        public ActiveStageChunk()
        {
        }

        /// <summary>
        /// The guid list and the count after the layers are taken as the world generation passes
        /// them; no reader in the tree asks for them, so they are not kept.
        /// </summary>
        public ActiveStageChunk(EntityHandle setEntityHandle, List<string> guids,
                                List<ActiveStageChunkConnection> setOutgoingBridges,
                                List<ActiveStageChunkConnection> setOutgoingChunks,
                                bool setIsUnlocked, bool setAreOutgoingConnectionsUnlocked,
                                int setRelativeLayer, int setAbsoluteLayer, int count)
        {
            // The lists are kept by reference, so later changes the caller makes to them show up
            // in this chunk; the gameplay tag and chunk-choice flag keep their defaults.
            entityHandle = setEntityHandle;
            outgoingBridges = setOutgoingBridges;
            outgoingChunks = setOutgoingChunks;
            isUnlocked = setIsUnlocked;
            areOutgoingConnectionsUnlocked = setAreOutgoingConnectionsUnlocked;
            relativeLayer = setRelativeLayer;
            absoluteLayer = setAbsoluteLayer;
        }

        public EntityHandle GetEntityHandle() { return entityHandle; }
        public void AddOutgoingBridge( ActiveStageChunkConnection connection ) { outgoingBridges.Add( connection ); }
        public void AddOutgoingChunk( ActiveStageChunkConnection connection ) { outgoingChunks.Add( connection ); }
        /// <summary>
        /// Returns the live list, so callers that change it change this chunk.
        /// </summary>
        public List<ActiveStageChunkConnection> GetOutgoingBridges() { return outgoingBridges; }
        public List<ActiveStageChunkConnection> GetOutgoingChunks() { return outgoingChunks; }
        public bool IsUnlocked() { return isUnlocked; }
        public void SetIsUnlocked( bool setIsUnlocked ) { isUnlocked = setIsUnlocked; }
        public bool AreOutgoingConnectionsUnlocked() { return areOutgoingConnectionsUnlocked; }
        public void SetAreOutgoingConnectionsUnlocked( bool unlocked ) { areOutgoingConnectionsUnlocked = unlocked; }
        public int GetRelativeLayer() { return relativeLayer; }
        public void SetRelativeLayer( int layer ) { relativeLayer = layer; }
        public int GetAbsoluteLayer() { return absoluteLayer; }
        public void SetAbsoluteLayer( int layer ) { absoluteLayer = layer; }
        public string GetGameplayTag() { return gameplayTag; }
        public void SetGameplayTag( string setGameplayTag ) { gameplayTag = setGameplayTag; }
        public bool GetChunkChoiceMadeOnThisChunk() { return chunkChoiceMadeOnThisChunk; }
        public void SetChunkChoiceMadeOnThisChunk( bool made ) { chunkChoiceMadeOnThisChunk = made; }

        /// <summary>
        /// The lists are copied into the target's own lists rather than assigned, so the two chunks
        /// never share a list; connections are readonly structs and the tag is an immutable string.
        /// Returns the target for chaining.
        /// </summary>
        public ActiveStageChunk CopyTo( ActiveStageChunk copyTo )
        {
            copyTo.entityHandle = entityHandle;
            outgoingBridges.ShallowCopyTo( copyTo.outgoingBridges );
            outgoingChunks.ShallowCopyTo( copyTo.outgoingChunks );
            copyTo.isUnlocked = isUnlocked;
            copyTo.areOutgoingConnectionsUnlocked = areOutgoingConnectionsUnlocked;
            copyTo.relativeLayer = relativeLayer;
            copyTo.absoluteLayer = absoluteLayer;
            copyTo.gameplayTag = gameplayTag;
            copyTo.chunkChoiceMadeOnThisChunk = chunkChoiceMadeOnThisChunk;
            return copyTo;
        }

        /// <summary>
        /// Every field is fed to the hash in declaration order, with the two lists given to
        /// AdvanceList.
        /// </summary>
        public int GetVerifyHash( VerifyHash hash )
        {
            hash.Advance( entityHandle );
            hash.AdvanceList( outgoingBridges );
            hash.AdvanceList( outgoingChunks );
            hash.Advance( isUnlocked );
            hash.Advance( areOutgoingConnectionsUnlocked );
            hash.Advance( relativeLayer );
            hash.Advance( absoluteLayer );
            hash.Advance( gameplayTag );
            hash.Advance( chunkChoiceMadeOnThisChunk );
            return hash.hash;
        }

        public struct FbActiveStageChunk : IFlatbufferObject
        {
            private Table __p;
            public ByteBuffer ByteBuffer { get { return __p.bb; } }
            public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
            public FbActiveStageChunk __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

            /// <summary>
            /// Each vtable offset is 4 plus twice the slot number that Pack uses, for example the
            /// gameplay tag's slot 7 gives 18; an absent field reads as null, 0 or false.
            /// </summary>
            public EntityHandle.FbEntityHandle? EntHandle { get { int o = __p.__offset(4); return o != 0 ? (EntityHandle.FbEntityHandle?)(new EntityHandle.FbEntityHandle()).__assign(o + __p.bb_pos, __p.bb) : null; } }
            /// <summary>
            /// Connection elements are 8 bytes each, so element j starts j*8 bytes into the vector;
            /// j is not bounds-checked, so callers stay below OutgoingBridgesLength.
            /// </summary>
            public ActiveStageChunkConnection.FbActiveStageChunkConnection? OutgoingBridges(int j) { int o = __p.__offset(6); return o != 0 ? (ActiveStageChunkConnection.FbActiveStageChunkConnection?)(new ActiveStageChunkConnection.FbActiveStageChunkConnection()).__assign(__p.__vector(o) + j * 8, __p.bb) : null; }
            public int OutgoingBridgesLength { get { int o = __p.__offset(6); return o != 0 ? __p.__vector_len(o) : 0; } }
            public ActiveStageChunkConnection.FbActiveStageChunkConnection? OutgoingChunks(int j) { int o = __p.__offset(8); return o != 0 ? (ActiveStageChunkConnection.FbActiveStageChunkConnection?)(new ActiveStageChunkConnection.FbActiveStageChunkConnection()).__assign(__p.__vector(o) + j * 8, __p.bb) : null; }
            public int OutgoingChunksLength { get { int o = __p.__offset(8); return o != 0 ? __p.__vector_len(o) : 0; } }
            public bool IsUnlocked { get { int o = __p.__offset(10); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : false; } }
            public bool AreOutgoingConnectionsUnlocked { get { int o = __p.__offset(12); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : false; } }
            public int RelativeLayer { get { int o = __p.__offset(14); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : 0; } }
            public int AbsoluteLayer { get { int o = __p.__offset(16); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : 0; } }
            /// <summary>
            /// An absent string reads as null, so a chunk packed with a null tag unpacks with a
            /// null tag.
            /// </summary>
            public string GameplayTag { get { int o = __p.__offset(18); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
            public bool ChunkChoiceMadeOnThisChunk { get { int o = __p.__offset(20); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : false; } }

            /// <summary>
            /// Starts a vector of 8-byte, 4-aligned structs. Elements are packed from last to first
            /// because the builder writes backwards, which leaves element 0 first. An empty list
            /// still gives a zero-length vector.
            /// </summary>
            public static VectorOffset CreateConnectionsVector(FlatBufferBuilder builder, IFlatBufferContext context, List<ActiveStageChunkConnection> data) {
                builder.StartVector(8, data.Count, 4);
                for (int i = data.Count - 1; i >= 0; i--) ActiveStageChunkConnection.FbActiveStageChunkConnection.Pack(builder, data[i], context);
                return builder.EndVector();
            }
            public ActiveStageChunk UnPack() {
                var _o = new ActiveStageChunk();
                // A missing handle becomes a default EntityHandle.
                _o.entityHandle = this.EntHandle.HasValue ? this.EntHandle.Value.UnPack() : new EntityHandle();
                // The length is nonzero only when the vector is present, so each
                // OutgoingBridges(j) here has a value.
                for (var _j = 0; _j < this.OutgoingBridgesLength; ++_j) {_o.outgoingBridges.Add(this.OutgoingBridges(_j).Value.UnPack());}
                for (var _j = 0; _j < this.OutgoingChunksLength; ++_j) {_o.outgoingChunks.Add(this.OutgoingChunks(_j).Value.UnPack());}
                _o.isUnlocked = this.IsUnlocked;
                _o.areOutgoingConnectionsUnlocked = this.AreOutgoingConnectionsUnlocked;
                _o.relativeLayer = this.RelativeLayer;
                _o.absoluteLayer = this.AbsoluteLayer;
                _o.gameplayTag = this.GameplayTag;
                _o.chunkChoiceMadeOnThisChunk = this.ChunkChoiceMadeOnThisChunk;
                return _o;
            }
            public static Offset<FbActiveStageChunk> Pack(FlatBufferBuilder builder, ActiveStageChunk _o, IFlatBufferContext context) {
                // A null chunk packs as the zero offset.
                if (_o == null) return default(Offset<FbActiveStageChunk>);
                // The vectors and the string are built before StartTable because FlatBuffers
                // cannot build other objects while a table is open.
                var _outgoingBridges = CreateConnectionsVector(builder, context, _o.outgoingBridges);
                var _outgoingChunks = CreateConnectionsVector(builder, context, _o.outgoingChunks);
                var _gameplayTag = _o.gameplayTag == null ? default(StringOffset) : builder.CreateString(_o.gameplayTag);
                builder.StartTable(9);
                // The order of the Add calls does not change where a field lands; the slot number
                // does. An int equal to its default 0 is left out and reads back as 0.
                builder.AddInt(6, _o.absoluteLayer, 0);
                builder.AddInt(5, _o.relativeLayer, 0);
                builder.AddOffset(7, _gameplayTag.Value, 0);
                builder.AddOffset(2, _outgoingChunks.Value, 0);
                builder.AddOffset(1, _outgoingBridges.Value, 0);
                // A struct has to be written inline right where it is added, so the handle is
                // packed here rather than before StartTable.
                builder.AddStruct(0, EntityHandle.FbEntityHandle.Pack(builder, _o.entityHandle, context).Value, 0);
                // A false bool equals its default and is left out; the reader gives false for it.
                builder.AddBool(8, _o.chunkChoiceMadeOnThisChunk, false);
                builder.AddBool(4, _o.areOutgoingConnectionsUnlocked, false);
                builder.AddBool(3, _o.isUnlocked, false);
                return new Offset<FbActiveStageChunk>(builder.EndTable());
            }
        }
    }
}
