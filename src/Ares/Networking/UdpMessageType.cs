namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// The type byte after UdpMessage.HeaderMagicNumber. A flat buffer message is sent without
    /// that header, so its type is never written.
    /// </summary>
    public enum UdpMessageType : byte
    {
        None,
        FlatBufferMessage,
        CommandFramePackage,
        WorldStateFramePackage,
    }
}
