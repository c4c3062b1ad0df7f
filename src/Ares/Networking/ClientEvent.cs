using System.IO;

namespace LansaLix.Ares.Networking
{
    // "ClientEvent": sent from any client, client or server or prox, to server, client, or proxy. Route is specified by each instance of ClientEvent.
    // "SimFrame": only sent from server to clients (that participated in that sim frame).
    //
    public class ClientEvent : LansaLix.ReplaySystem.IReplayEntry
    {
        public NetworkEvent NetworkEvent { get; set; }
        public uint         ClientId { get; set; }
        public DisconnectReason DisconnectReason { get; set; }
        public byte[]       Data { get; set; } = System.Array.Empty<byte>();
    
        // LansaLix.ReplaySystem.IReplayEntry
        public void WriteToReplay(BinaryWriter writer)
        {
            // Field order and widths must match ReadFromReplay: byte, uint, uint, int length, then
            // data. Data must not be null.
            writer.Write((byte)NetworkEvent);
            writer.Write(ClientId);
            writer.Write((uint)DisconnectReason);
            // BinaryWriter.Write(byte[]) writes no length, so this prefix tells the reader how
            // many bytes follow.
            writer.Write(Data.Length);
            writer.Write(Data);
        }

        // LansaLix.ReplaySystem.IReplayEntry
        public void ReadFromReplay(BinaryReader reader)
        {
            NetworkEvent = (NetworkEvent)reader.ReadByte();
            ClientId = reader.ReadUInt32();
            DisconnectReason = (DisconnectReason)reader.ReadUInt32();
            int length = reader.ReadInt32();
            Data = reader.ReadBytes(length);
        }
    }
}
