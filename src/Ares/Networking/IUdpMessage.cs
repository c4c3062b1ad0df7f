namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// A message sent as it is, header included, rather than as a flat buffer.
    /// </summary>
    public interface IUdpMessage
    {
        byte[] GetUdpMessageBytes();
    }
}
