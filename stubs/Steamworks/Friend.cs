// Stand-in for Facepunch.Steamworks' Friend and SteamId (no Steam client here): a friend is its Steam id.
namespace Steamworks
{
    public struct SteamId
    {
        public ulong Value;
    }

    public struct Friend
    {
        public SteamId Id;

        public Friend(SteamId steamid)
        {
            Id = steamid;
        }
    }
}
