namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// The account-wide part of a player's save, as the backend stores it.
    /// </summary>
    public sealed class PlayerDataWrapper : PlayerDataWrapper.IReadonly
    {
        public int premiumCurrency;
        public int onlineSessionCount;
        public string[] cosmeticItemIds = new string[0];
        public string[] battlePassItemIds = new string[0];

        public int GetOnlineSessionCount()
        {
            return onlineSessionCount;
        }

        public interface IReadonly
        {
            int GetOnlineSessionCount();
        }
    }
}
