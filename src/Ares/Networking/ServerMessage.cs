/*
 * Wraps one of seven message payloads from the world server in a tagged union, and converts it to
 * and from a FlatBuffers table of two fields: a type byte and an offset to the payload table.
 * FbServerMessageTypeUnion pairs the tag with the payload object and picks the payload's own Pack
 * by tag. FbServerMessage.Pack packs the payload first and only then opens the outer table,
 * because a FlatBufferBuilder cannot start one table while another is open. UnPack reads the tag,
 * reads the payload through the struct of that type, and stores the resulting object in a new
 * union.
 */
using FlatBuffers;

namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// Each number is the tag written on the wire, so changing one changes how the other side reads
    /// existing bytes. NONE is 0, which is also what a reader gets when the type field is absent.
    /// </summary>
    public enum FbServerMessageType : byte
    {
        NONE = 0,
        FbServerMessagePartyRefresh = 1,
        FbServerMessageRenameCharacter = 2,
        FbServerMessageDesyncReply = 3,
        FbServerMessageOnlineSessionCount = 4,
        FbServerMessageAcknowledgeFullSave = 5,
        FbServerMessageKickPartyMember = 6,
        FbServerMessageSetLatestSaveGameReply = 7,
    };

    public class FbServerMessageTypeUnion
    {
        public FbServerMessageType Type { get; set; }
        public object Value { get; set; }

        public FbServerMessageTypeUnion() {
            this.Type = FbServerMessageType.NONE;
            this.Value = null;
        }

        /// <summary>
        /// Returns null when Value is not a T, so a tag and a value of different classes hand null
        /// to the payload's Pack.
        /// </summary>
        public T As<T>() where T : class { return this.Value as T; }

        /// <summary>
        /// Returns the payload table's offset as a raw int. NONE and any tag not listed return 0,
        /// which AddMessage then leaves out of the table. Must run before the outer table is
        /// started.
        /// </summary>
        public static int Pack(FlatBuffers.FlatBufferBuilder builder, FbServerMessageTypeUnion _o) {
            switch (_o.Type) {
                default: return 0;
                case FbServerMessageType.FbServerMessagePartyRefresh: return ServerMessagePartyRefresh.FbServerMessagePartyRefresh.Pack(builder, _o.As<ServerMessagePartyRefresh>()).Value;
                case FbServerMessageType.FbServerMessageRenameCharacter: return ServerMessageRenameCharacter.FbServerMessageRenameCharacter.Pack(builder, _o.As<ServerMessageRenameCharacter>()).Value;
                case FbServerMessageType.FbServerMessageDesyncReply: return ServerMessageDesyncReply.FbServerMessageDesyncReply.Pack(builder, _o.As<ServerMessageDesyncReply>()).Value;
                case FbServerMessageType.FbServerMessageOnlineSessionCount: return ServerMessageOnlineSessionCount.FbServerMessageOnlineSessionCount.Pack(builder, _o.As<ServerMessageOnlineSessionCount>()).Value;
                case FbServerMessageType.FbServerMessageAcknowledgeFullSave: return ServerMessageAcknowledgeFullSave.FbServerMessageAcknowledgeFullSave.Pack(builder, _o.As<ServerMessageAcknowledgeFullSave>()).Value;
                case FbServerMessageType.FbServerMessageKickPartyMember: return ServerMessageKickPartyMember.FbServerMessageKickPartyMember.Pack(builder, _o.As<ServerMessageKickPartyMember>()).Value;
                case FbServerMessageType.FbServerMessageSetLatestSaveGameReply: return ServerMessageSetLatestSaveGameReply.FbServerMessageSetLatestSaveGameReply.Pack(builder, _o.As<ServerMessageSetLatestSaveGameReply>()).Value;
            }
        }
    }

    /// <summary>
    /// A message from the world server to one client, sent inside a FlatBufferMessage.
    /// </summary>
    public sealed class ServerMessage
    {
        /// <summary>
        /// If left null, it packs as type NONE with no payload.
        /// </summary>
        public FbServerMessageTypeUnion message;

        /// <summary>
        /// Used only by UnPack, which fills in message afterwards.
        /// </summary>
        private ServerMessage()
        {
        }

        /// <summary>
        /// Each public constructor sets the tag from the argument's static type; passing a
        /// ServerMessageDesyncReply, for example, gives Type 3.
        /// </summary>
        public ServerMessage(ServerMessagePartyRefresh value) : this(FbServerMessageType.FbServerMessagePartyRefresh, value)
        {
        }

        public ServerMessage(ServerMessageRenameCharacter value) : this(FbServerMessageType.FbServerMessageRenameCharacter, value)
        {
        }

        public ServerMessage(ServerMessageDesyncReply value) : this(FbServerMessageType.FbServerMessageDesyncReply, value)
        {
        }

        public ServerMessage(ServerMessageOnlineSessionCount value) : this(FbServerMessageType.FbServerMessageOnlineSessionCount, value)
        {
        }

        public ServerMessage(ServerMessageAcknowledgeFullSave value) : this(FbServerMessageType.FbServerMessageAcknowledgeFullSave, value)
        {
        }

        public ServerMessage(ServerMessageKickPartyMember value) : this(FbServerMessageType.FbServerMessageKickPartyMember, value)
        {
        }

        public ServerMessage(ServerMessageSetLatestSaveGameReply value) : this(FbServerMessageType.FbServerMessageSetLatestSaveGameReply, value)
        {
        }

        private ServerMessage(FbServerMessageType type, object value)
        {
            message = new FbServerMessageTypeUnion() { Type = type, Value = value };
        }

        /// <summary>
        /// A read-only view over a table in a received buffer; __init must set its position before
        /// any property is read.
        /// </summary>
        public struct FbServerMessage : IFlatbufferObject
        {
            private FlatBuffers.Table __p;
            public FlatBuffers.ByteBuffer ByteBuffer { get { return __p.bb; } }
            public void __init(int _i, FlatBuffers.ByteBuffer _bb) { __p = new FlatBuffers.Table(_i, _bb); }

            /// <summary>
            /// Vtable offset 4 is field 0, the type byte; an absent field reads as NONE.
            /// </summary>
            public FbServerMessageType MessageType { get { int o = __p.__offset(4); return o != 0 ? (FbServerMessageType)__p.bb.Get(o + __p.bb_pos) : FbServerMessageType.NONE; } }
            /// <summary>
            /// Vtable offset 6 is field 1. An absent field gives null; otherwise it gives a TTable
            /// view of the nested payload table. The caller picks TTable to match MessageType.
            /// </summary>
            public TTable? Message<TTable>() where TTable : struct, IFlatbufferObject { int o = __p.__offset(6); return o != 0 ? (TTable?)__p.__union<TTable>(o + __p.bb_pos) : null; }

            /// <summary>
            /// Both field ids are passed explicitly, so adding the offset before the type does not
            /// change their slots. messageOffset must point to a table that is already finished.
            /// </summary>
            public static FlatBuffers.Offset<FbServerMessage> CreateFbServerMessage(FlatBuffers.FlatBufferBuilder builder,
                FbServerMessageType message_type = FbServerMessageType.NONE,
                int messageOffset = 0) {
                builder.StartTable(2);
                ServerMessage.FbServerMessage.AddMessage(builder, messageOffset);
                ServerMessage.FbServerMessage.AddMessageType(builder, message_type);
                return ServerMessage.FbServerMessage.EndFbServerMessage(builder);
            }

            /// <summary>
            /// A NONE tag equals the default 0 and is not written, which reads back as NONE anyway.
            /// </summary>
            public static void AddMessageType(FlatBuffers.FlatBufferBuilder builder, FbServerMessageType messageType) { builder.AddByte(0, (byte)messageType, 0); }
            public static void AddMessage(FlatBuffers.FlatBufferBuilder builder, int messageOffset) { builder.AddOffset(1, messageOffset, 0); }
            /// <summary>
            /// EndTable writes the vtable and returns where the table sits in the buffer, which
            /// serves as its offset.
            /// </summary>
            public static FlatBuffers.Offset<FbServerMessage> EndFbServerMessage(FlatBuffers.FlatBufferBuilder builder) {
                int o = builder.EndTable();
                return new FlatBuffers.Offset<FbServerMessage>(o);
            }
            public ServerMessage UnPack() {
                var _o = new ServerMessage();
                return this.UnPackTo(_o);
            }
            /// <summary>
            /// Replaces any union already in _o. A tag not listed, such as 9, is still copied into
            /// Type while Value stays null.
            /// </summary>
            public ServerMessage UnPackTo(ServerMessage _o) {
                _o.message = new FbServerMessageTypeUnion();
                _o.message.Type = this.MessageType;
                switch (this.MessageType) {
                    default: break;
                    case FbServerMessageType.FbServerMessagePartyRefresh:
                        // Message is read twice, once to test and once to convert; a tag whose
                        // payload field is absent leaves Value null.
                        _o.message.Value = this.Message<ServerMessagePartyRefresh.FbServerMessagePartyRefresh>().HasValue ? this.Message<ServerMessagePartyRefresh.FbServerMessagePartyRefresh>().Value.UnPack() : null;
                        break;
                    case FbServerMessageType.FbServerMessageRenameCharacter:
                        _o.message.Value = this.Message<ServerMessageRenameCharacter.FbServerMessageRenameCharacter>().HasValue ? this.Message<ServerMessageRenameCharacter.FbServerMessageRenameCharacter>().Value.UnPack() : null;
                        break;
                    case FbServerMessageType.FbServerMessageDesyncReply:
                        _o.message.Value = this.Message<ServerMessageDesyncReply.FbServerMessageDesyncReply>().HasValue ? this.Message<ServerMessageDesyncReply.FbServerMessageDesyncReply>().Value.UnPack() : null;
                        break;
                    case FbServerMessageType.FbServerMessageOnlineSessionCount:
                        _o.message.Value = this.Message<ServerMessageOnlineSessionCount.FbServerMessageOnlineSessionCount>().HasValue ? this.Message<ServerMessageOnlineSessionCount.FbServerMessageOnlineSessionCount>().Value.UnPack() : null;
                        break;
                    case FbServerMessageType.FbServerMessageAcknowledgeFullSave:
                        _o.message.Value = this.Message<ServerMessageAcknowledgeFullSave.FbServerMessageAcknowledgeFullSave>().HasValue ? this.Message<ServerMessageAcknowledgeFullSave.FbServerMessageAcknowledgeFullSave>().Value.UnPack() : null;
                        break;
                    case FbServerMessageType.FbServerMessageKickPartyMember:
                        _o.message.Value = this.Message<ServerMessageKickPartyMember.FbServerMessageKickPartyMember>().HasValue ? this.Message<ServerMessageKickPartyMember.FbServerMessageKickPartyMember>().Value.UnPack() : null;
                        break;
                    case FbServerMessageType.FbServerMessageSetLatestSaveGameReply:
                        _o.message.Value = this.Message<ServerMessageSetLatestSaveGameReply.FbServerMessageSetLatestSaveGameReply>().HasValue ? this.Message<ServerMessageSetLatestSaveGameReply.FbServerMessageSetLatestSaveGameReply>().Value.UnPack() : null;
                        break;
                }
                return _o;
            }
            public static FlatBuffers.Offset<FbServerMessage> Pack(FlatBuffers.FlatBufferBuilder builder, ServerMessage _o) {
                // A null message gives the default offset 0.
                if (_o == null) return default(FlatBuffers.Offset<FbServerMessage>);
                // A message with no union packs as NONE with offset 0, so the outer table carries
                // neither field.
                var _message_type = _o.message == null ? FbServerMessageType.NONE : _o.message.Type;
                var _message = _o.message == null ? 0 : FbServerMessageTypeUnion.Pack(builder, _o.message);
                return ServerMessage.FbServerMessage.CreateFbServerMessage(builder,
                    _message_type,
                    _message);
            }
        }
    }
}
