using System.IO;
using Steamworks;

namespace LansaLix.ReplaySystem.SteamAPI
{
    /// <summary>
    /// A Steam auth session ticket as the replay stores it; playback fills the wrapped ticket.
    /// </summary>
    public sealed class AuthTicketWrapper : IReplayEntry
    {
        private readonly AuthTicket ticket;

        public AuthTicketWrapper(AuthTicket ticket)
        {
            this.ticket = ticket;
        }

        public void WriteToReplay(BinaryWriter writer)
        {
            writer.Write(ticket.Handle);
            writer.Write(ticket.Data.Length);
            writer.Write(ticket.Data);
        }

        public void ReadFromReplay(BinaryReader reader)
        {
            ticket.Handle = reader.ReadUInt32();
            ticket.Data = reader.ReadBytes(reader.ReadInt32());
        }
    }
}
