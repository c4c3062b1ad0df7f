/*
 * Turns a FlatBufferMessage, whose one field is a typed union of client or server messages, into
 * FlatBuffers bytes and back. Serializing first packs the union's message table through
 * FbMessageTypeUnion.Pack, then writes a root table holding the type byte and the offset to that
 * message, then finishes the buffer. Deserializing reads the root table through the
 * FbFlatBufferMessage accessor struct and unpacks it into objects, using the stored type to pick
 * which table type to read the message as. The enum values, field slots and switch cases must
 * match on both ends for a message to read back as what was sent.
 */
using FlatBuffers;

namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// A byte, because the union's type is stored as one byte in the root table; these numbers are
    /// what goes on the wire, so changing one changes what existing bytes decode to.
    /// </summary>
    public enum FbMessageType : byte
    {
        /// <summary>
        /// Zero is the no-message case: Pack writes no message for it and UnPackTo leaves Value
        /// null.
        /// </summary>
        NONE = 0,
        FbClientProps = 1,
        FbCommandFramePackageMinimized = 2,
        FbWorldStateFramePackageMinimized = 3,
        FbClientMessageDesync = 4,
        FbClientMessageCheat = 5,
        FbClientMessageRefreshCosmeticsOwned = 6,
        FbClientMessageRequestFullSave = 7,
        FbClientMessageRefreshPartyMembership = 8,
        FbClientMessageKickPartyMember = 9,
        FbClientMessageSetLatestSaveGame = 10,
        FbClientRttPing = 11,
        FbServerMessage = 12,
    };

    /// <summary>
    /// The message a FlatBufferMessage holds and its type. The minimized frame packages and the
    /// RTT ping are not tables: they are never packed, and a ping reads back with no value.
    /// </summary>
    public class FbMessageTypeUnion
    {
        /// <summary>
        /// Type decides how Value is read when packing; if Value is not the class that Type names,
        /// the as-cast hands null to that message's Pack.
        /// </summary>
        public FbMessageType Type { get; set; }
        public object Value { get; set; }

        public FbMessageTypeUnion() {
            this.Type = FbMessageType.NONE;
            this.Value = null;
        }

        /// <summary>
        /// Gives null, not an exception, when Value is null or of another class.
        /// </summary>
        public T As<T>() where T : class { return this.Value as T; }
        public ClientProps AsFbClientProps() { return this.As<ClientProps>(); }
        public ClientMessageDesync AsFbClientMessageDesync() { return this.As<ClientMessageDesync>(); }
        public ClientMessageCheat AsFbClientMessageCheat() { return this.As<ClientMessageCheat>(); }
        public ClientMessageRefreshCosmeticsOwned AsFbClientMessageRefreshCosmeticsOwned() { return this.As<ClientMessageRefreshCosmeticsOwned>(); }
        public ClientMessageRequestFullSave AsFbClientMessageRequestFullSave() { return this.As<ClientMessageRequestFullSave>(); }
        public ClientMessageRefreshPartyMembership AsFbClientMessageRefreshPartyMembership() { return this.As<ClientMessageRefreshPartyMembership>(); }
        public ClientMessageKickPartyMember AsFbClientMessageKickPartyMember() { return this.As<ClientMessageKickPartyMember>(); }
        public ClientMessageSetLatestSaveGame AsFbClientMessageSetLatestSaveGame() { return this.As<ClientMessageSetLatestSaveGame>(); }

        /// <summary>
        /// Returns the offset of the message table written into builder, or 0 for NONE and for
        /// every type without a case, and the root table then leaves the message field out as a
        /// default.
        /// </summary>
        public static int Pack(FlatBuffers.FlatBufferBuilder builder, FbMessageTypeUnion _o) {
            switch (_o.Type) {
                default: return 0;
                case FbMessageType.FbClientProps: return ClientProps.FbClientProps.Pack(builder, _o.AsFbClientProps()).Value;
                case FbMessageType.FbClientMessageDesync: return ClientMessageDesync.FbClientMessageDesync.Pack(builder, _o.AsFbClientMessageDesync()).Value;
                case FbMessageType.FbClientMessageCheat: return ClientMessageCheat.FbClientMessageCheat.Pack(builder, _o.AsFbClientMessageCheat()).Value;
                case FbMessageType.FbClientMessageRefreshCosmeticsOwned: return ClientMessageRefreshCosmeticsOwned.FbClientMessageRefreshCosmeticsOwned.Pack(builder, _o.AsFbClientMessageRefreshCosmeticsOwned()).Value;
                case FbMessageType.FbClientMessageRequestFullSave: return ClientMessageRequestFullSave.FbClientMessageRequestFullSave.Pack(builder, _o.AsFbClientMessageRequestFullSave()).Value;
                case FbMessageType.FbClientMessageRefreshPartyMembership: return ClientMessageRefreshPartyMembership.FbClientMessageRefreshPartyMembership.Pack(builder, _o.AsFbClientMessageRefreshPartyMembership()).Value;
                case FbMessageType.FbClientMessageKickPartyMember: return ClientMessageKickPartyMember.FbClientMessageKickPartyMember.Pack(builder, _o.AsFbClientMessageKickPartyMember()).Value;
                case FbMessageType.FbClientMessageSetLatestSaveGame: return ClientMessageSetLatestSaveGame.FbClientMessageSetLatestSaveGame.Pack(builder, _o.AsFbClientMessageSetLatestSaveGame()).Value;
                case FbMessageType.FbServerMessage: return ServerMessage.FbServerMessage.Pack(builder, _o.As<ServerMessage>()).Value;
            }
        }
    }

    /// <summary>
    /// The root of every message sent as a flat buffer, between a client and the world server.
    /// </summary>
    public sealed class FlatBufferMessage
    {
        public FbMessageTypeUnion message;

        public static FlatBufferMessage DeserializeFromBinary(byte[] bytes)
        {
            return FbFlatBufferMessage.GetRootAsFbFlatBufferMessage(new FlatBuffers.ByteBuffer(bytes)).UnPack();
        }

        public static byte[] SerializeToBinary(FlatBufferMessage message)
        {
            // 256 bytes is only the starting capacity; the builder grows as the message needs, and
            // SizedByteArray copies out just the bytes written.
            var builder = new FlatBuffers.FlatBufferBuilder(256);
            // Pack must run before Finish, since Finish records the root table offset that readers
            // start from.
            builder.Finish(FbFlatBufferMessage.Pack(builder, message).Value);
            return builder.SizedByteArray();
        }

        public struct FbFlatBufferMessage : IFlatbufferObject
        {
            private FlatBuffers.Table __p;
            public FlatBuffers.ByteBuffer ByteBuffer { get { return __p.bb; } }
            /// <summary>
            /// Reads from the buffer's current position, so the bytes there must begin with the
            /// root offset that Finish wrote.
            /// </summary>
            public static FbFlatBufferMessage GetRootAsFbFlatBufferMessage(FlatBuffers.ByteBuffer _bb) { return GetRootAsFbFlatBufferMessage(_bb, new FbFlatBufferMessage()); }
            /// <summary>
            /// The first four bytes hold the root table's offset relative to that position, and
            /// adding the position gives the table's absolute start.
            /// </summary>
            public static FbFlatBufferMessage GetRootAsFbFlatBufferMessage(FlatBuffers.ByteBuffer _bb, FbFlatBufferMessage obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
            public void __init(int _i, FlatBuffers.ByteBuffer _bb) { __p = new FlatBuffers.Table(_i, _bb); }
            public FbFlatBufferMessage __assign(int _i, FlatBuffers.ByteBuffer _bb) { __init(_i, _bb); return this; }

            /// <summary>
            /// Vtable slot 4 is field 0, the type byte; an offset of 0 means the field was not
            /// written, which reads as NONE.
            /// </summary>
            public FbMessageType MessageType { get { int o = __p.__offset(4); return o != 0 ? (FbMessageType)__p.bb.Get(o + __p.bb_pos) : FbMessageType.NONE; } }
            /// <summary>
            /// Slot 6 is field 1, the message offset; the caller must pick TTable to match
            /// MessageType, since this accessor reads whatever table the offset points to.
            /// </summary>
            public TTable? Message<TTable>() where TTable : struct, IFlatbufferObject { int o = __p.__offset(6); return o != 0 ? (TTable?)__p.__union<TTable>(o + __p.bb_pos) : null; }

            public static FlatBuffers.Offset<FbFlatBufferMessage> CreateFbFlatBufferMessage(FlatBuffers.FlatBufferBuilder builder,
                FbMessageType message_type = FbMessageType.NONE,
                int messageOffset = 0) {
                // Two fields, the type byte and the message offset; the message table must already
                // be finished before StartTable, because FlatBuffers cannot build one table inside
                // another.
                builder.StartTable(2);
                // The 4-byte offset is added before the 1-byte type, the larger field first, which
                // keeps padding down; the order does not change which slot each field lands in.
                FlatBufferMessage.FbFlatBufferMessage.AddMessage(builder, messageOffset);
                FlatBufferMessage.FbFlatBufferMessage.AddMessageType(builder, message_type);
                return FlatBufferMessage.FbFlatBufferMessage.EndFbFlatBufferMessage(builder);
            }

            /// <summary>
            /// With 0 as the default, a NONE type is left out of the table and reads back as NONE
            /// through the missing-field check in MessageType.
            /// </summary>
            public static void AddMessageType(FlatBuffers.FlatBufferBuilder builder, FbMessageType messageType) { builder.AddByte(0, (byte)messageType, 0); }
            public static void AddMessage(FlatBuffers.FlatBufferBuilder builder, int messageOffset) { builder.AddOffset(1, messageOffset, 0); }
            public static FlatBuffers.Offset<FbFlatBufferMessage> EndFbFlatBufferMessage(FlatBuffers.FlatBufferBuilder builder) {
                // EndTable writes the vtable and returns the table's offset, which Finish or an
                // enclosing table then refers to.
                int o = builder.EndTable();
                return new FlatBuffers.Offset<FbFlatBufferMessage>(o);
            }
            public FlatBufferMessage UnPack() {
                var _o = new FlatBufferMessage();
                return this.UnPackTo(_o);
            }
            public FlatBufferMessage UnPackTo(FlatBufferMessage _o) {
                // A fresh union is made on each call, so a reused target object loses its previous
                // message.
                _o.message = new FbMessageTypeUnion();
                _o.message.Type = this.MessageType;
                switch (this.MessageType) {
                    // NONE and the types without a case keep Value null, so callers see only the
                    // Type.
                    default: break;
                    case FbMessageType.FbClientProps:
                        // Message<T>() is read twice, once to test and once to unpack; a type
                        // whose message offset is missing also gives a null Value.
                        _o.message.Value = this.Message<ClientProps.FbClientProps>().HasValue ? this.Message<ClientProps.FbClientProps>().Value.UnPack() : null;
                        break;
                    case FbMessageType.FbClientMessageDesync:
                        _o.message.Value = this.Message<ClientMessageDesync.FbClientMessageDesync>().HasValue ? this.Message<ClientMessageDesync.FbClientMessageDesync>().Value.UnPack() : null;
                        break;
                    case FbMessageType.FbClientMessageCheat:
                        _o.message.Value = this.Message<ClientMessageCheat.FbClientMessageCheat>().HasValue ? this.Message<ClientMessageCheat.FbClientMessageCheat>().Value.UnPack() : null;
                        break;
                    case FbMessageType.FbClientMessageRefreshCosmeticsOwned:
                        _o.message.Value = this.Message<ClientMessageRefreshCosmeticsOwned.FbClientMessageRefreshCosmeticsOwned>().HasValue ? this.Message<ClientMessageRefreshCosmeticsOwned.FbClientMessageRefreshCosmeticsOwned>().Value.UnPack() : null;
                        break;
                    case FbMessageType.FbClientMessageRequestFullSave:
                        _o.message.Value = this.Message<ClientMessageRequestFullSave.FbClientMessageRequestFullSave>().HasValue ? this.Message<ClientMessageRequestFullSave.FbClientMessageRequestFullSave>().Value.UnPack() : null;
                        break;
                    case FbMessageType.FbClientMessageRefreshPartyMembership:
                        _o.message.Value = this.Message<ClientMessageRefreshPartyMembership.FbClientMessageRefreshPartyMembership>().HasValue ? this.Message<ClientMessageRefreshPartyMembership.FbClientMessageRefreshPartyMembership>().Value.UnPack() : null;
                        break;
                    case FbMessageType.FbClientMessageKickPartyMember:
                        _o.message.Value = this.Message<ClientMessageKickPartyMember.FbClientMessageKickPartyMember>().HasValue ? this.Message<ClientMessageKickPartyMember.FbClientMessageKickPartyMember>().Value.UnPack() : null;
                        break;
                    case FbMessageType.FbClientMessageSetLatestSaveGame:
                        _o.message.Value = this.Message<ClientMessageSetLatestSaveGame.FbClientMessageSetLatestSaveGame>().HasValue ? this.Message<ClientMessageSetLatestSaveGame.FbClientMessageSetLatestSaveGame>().Value.UnPack() : null;
                        break;
                    case FbMessageType.FbServerMessage:
                        _o.message.Value = this.Message<ServerMessage.FbServerMessage>().HasValue ? this.Message<ServerMessage.FbServerMessage>().Value.UnPack() : null;
                        break;
                }
                return _o;
            }
            public static FlatBuffers.Offset<FbFlatBufferMessage> Pack(FlatBuffers.FlatBufferBuilder builder, FlatBufferMessage _o) {
                // A null message packs to the default offset of 0 instead of throwing.
                if (_o == null) return default(FlatBuffers.Offset<FbFlatBufferMessage>);
                // A null union packs as NONE with no message, the same as an empty one.
                var _message_type = _o.message == null ? FbMessageType.NONE : _o.message.Type;
                var _message = _o.message == null ? 0 : FbMessageTypeUnion.Pack(builder, _o.message);
                return FlatBufferMessage.FbFlatBufferMessage.CreateFbFlatBufferMessage(builder,
                    _message_type,
                    _message);
            }
        }
    }
}
