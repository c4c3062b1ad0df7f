/*
 * Carries a character's new name and converts it to and from a one-field FlatBuffers table. Pack
 * creates the name string, then CreateFbServerMessageRenameCharacter opens a one-slot table, adds
 * the string offset at field 0 and closes it. A reader calls __init on the buffer, then UnPack
 * fills a new instance whose GetNewName returns the name.
 */
using FlatBuffers;

namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// The world server tells a client its character was renamed.
    /// </summary>
    public sealed class ServerMessageRenameCharacter
    {
        private string newName = string.Empty;

        private ServerMessageRenameCharacter()
        {
        }

        public ServerMessageRenameCharacter(string newName)
        {
            this.newName = newName;
        }

        public string GetNewName()
        {
            return this.newName;
        }

        public struct FbServerMessageRenameCharacter : IFlatbufferObject
        {
            private FlatBuffers.Table __p;
            public FlatBuffers.ByteBuffer ByteBuffer { get { return __p.bb; } }
            public void __init(int _i, FlatBuffers.ByteBuffer _bb) { __p = new FlatBuffers.Table(_i, _bb); }

            /// <summary>
            /// Slot 4 is field 0. A buffer without it returns null, so after UnPack GetNewName can
            /// return null even though the field starts as an empty string.
            /// </summary>
            public string NewName { get { int o = __p.__offset(4); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }

            public static FlatBuffers.Offset<FbServerMessageRenameCharacter> CreateFbServerMessageRenameCharacter(FlatBuffers.FlatBufferBuilder builder,
                FlatBuffers.StringOffset newNameOffset = default) {
                builder.StartTable(1);
                ServerMessageRenameCharacter.FbServerMessageRenameCharacter.AddNewName(builder, newNameOffset);
                return ServerMessageRenameCharacter.FbServerMessageRenameCharacter.EndFbServerMessageRenameCharacter(builder);
            }

            /// <summary>
            /// Passing the default offset (value 0) matches the default argument, so nothing is
            /// written and the reader later sees null.
            /// </summary>
            public static void AddNewName(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.StringOffset newNameOffset) { builder.AddOffset(0, newNameOffset.Value, 0); }
            public static FlatBuffers.Offset<FbServerMessageRenameCharacter> EndFbServerMessageRenameCharacter(FlatBuffers.FlatBufferBuilder builder) {
                int o = builder.EndTable();
                return new FlatBuffers.Offset<FbServerMessageRenameCharacter>(o);
            }
            public ServerMessageRenameCharacter UnPack() {
                var _o = new ServerMessageRenameCharacter();
                return this.UnPackTo(_o);
            }
            public ServerMessageRenameCharacter UnPackTo(ServerMessageRenameCharacter _o) {
                _o.newName = this.NewName;
                return _o;
            }
            public static FlatBuffers.Offset<FbServerMessageRenameCharacter> Pack(FlatBuffers.FlatBufferBuilder builder, ServerMessageRenameCharacter _o) {
                if (_o == null) return default(FlatBuffers.Offset<FbServerMessageRenameCharacter>);
                // Built before the table is started, because a FlatBuffers builder can't create a
                // string while a table is open.
                var _newName = builder.CreateString(_o.newName);
                return ServerMessageRenameCharacter.FbServerMessageRenameCharacter.CreateFbServerMessageRenameCharacter(builder,
                    _newName);
            }
        }
    }
}
