// Stand-in for Facepunch.Steamworks' AuthTicket (no Steam client here): a ticket's bytes and handle.
namespace Steamworks
{
    public class AuthTicket
    {
        public byte[] Data;
        public uint Handle;
    }
}
