/*
 * Carries one party id and converts it to and from a FlatBuffers table. The public constructor
 * builds the object to send, and Pack writes the id as a builder string and wraps its offset in a
 * one-slot table. On receipt, UnPack copies the id back into a new object made by the private
 * constructor.
 */
using FlatBuffers;

namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// A client tells the world server that its party changed.
    /// </summary>
    public sealed class ClientMessageRefreshPartyMembership
    {
        private string partyId = string.Empty;

        private ClientMessageRefreshPartyMembership()
        {
        }

        /// <summary>
        /// The id is stored as given; a null here replaces the empty default.
        /// </summary>
        public ClientMessageRefreshPartyMembership(string partyId)
        {
            this.partyId = partyId;
        }

        public string GetPartyId()
        {
            return this.partyId;
        }

        public struct FbClientMessageRefreshPartyMembership : IFlatbufferObject
        {
            private FlatBuffers.Table __p;
            public FlatBuffers.ByteBuffer ByteBuffer { get { return __p.bb; } }
            public void __init(int _i, FlatBuffers.ByteBuffer _bb) { __p = new FlatBuffers.Table(_i, _bb); }

            /// <summary>
            /// Slot 0 sits at vtable offset 4; this returns null when the sender did not write the
            /// field.
            /// </summary>
            public string PartyId { get { int o = __p.__offset(4); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }

            public static FlatBuffers.Offset<FbClientMessageRefreshPartyMembership> CreateFbClientMessageRefreshPartyMembership(FlatBuffers.FlatBufferBuilder builder,
                FlatBuffers.StringOffset partyIdOffset = default) {
                builder.StartTable(1);
                ClientMessageRefreshPartyMembership.FbClientMessageRefreshPartyMembership.AddPartyId(builder, partyIdOffset);
                return ClientMessageRefreshPartyMembership.FbClientMessageRefreshPartyMembership.EndFbClientMessageRefreshPartyMembership(builder);
            }

            /// <summary>
            /// A zero offset equals the default and is skipped, leaving the slot absent.
            /// </summary>
            public static void AddPartyId(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.StringOffset partyIdOffset) { builder.AddOffset(0, partyIdOffset.Value, 0); }
            public static FlatBuffers.Offset<FbClientMessageRefreshPartyMembership> EndFbClientMessageRefreshPartyMembership(FlatBuffers.FlatBufferBuilder builder) {
                int o = builder.EndTable();
                return new FlatBuffers.Offset<FbClientMessageRefreshPartyMembership>(o);
            }
            public ClientMessageRefreshPartyMembership UnPack() {
                var _o = new ClientMessageRefreshPartyMembership();
                return this.UnPackTo(_o);
            }
            /// <summary>
            /// Replaces the party id of the given object, storing null when the field was absent.
            /// </summary>
            public ClientMessageRefreshPartyMembership UnPackTo(ClientMessageRefreshPartyMembership _o) {
                _o.partyId = this.PartyId;
                return _o;
            }
            public static FlatBuffers.Offset<FbClientMessageRefreshPartyMembership> Pack(FlatBuffers.FlatBufferBuilder builder, ClientMessageRefreshPartyMembership _o) {
                // A null object gives the default offset instead of a table.
                if (_o == null) return default(FlatBuffers.Offset<FbClientMessageRefreshPartyMembership>);
                // The string must exist in the buffer before StartTable runs inside the Create
                // call.
                var _partyId = builder.CreateString(_o.partyId);
                return ClientMessageRefreshPartyMembership.FbClientMessageRefreshPartyMembership.CreateFbClientMessageRefreshPartyMembership(builder,
                    _partyId);
            }
        }
    }
}
