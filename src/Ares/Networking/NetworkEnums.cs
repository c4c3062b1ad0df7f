namespace LansaLix.Ares.Networking
{
    public enum NetworkEvent : byte
    {
        None,
        Connect,
        Data,
        Disconnect,
    }

    public enum DisconnectReason : uint
    {
        Unknown,
        Shutdown,
        Kick,
        PartyKick,
        Afk,
        ClientFellBehind,
        SentBadData,
        VersionMismatch,
        VersionMismatchClientNew,
        NotAccepted,
        LoadCharacterFailed,
        LoadPlayerSaveFailed,
        BackendFailure,
        SaveGameError,
        SaveGameHashMismatch,
        RunOver,
        GoingOffline,
    }

    public enum NetworkMode : byte
    {
        Online,
        OfflineSoloRun,
    }

    public interface IHasNetworkMode
    {
        NetworkMode CurrentNetworkMode { get; }
        NetworkMode? NextNetworkMode { get; }
    }

    /// <summary>
    /// A part of the player's save that is stored as its own JSON blob, with its format version.
    /// </summary>
    public interface IPlayerSaveJsonBlob
    {
    }

    public interface IInventoryItemWrapper
    {
    }
}
