using Newtonsoft.Json;

namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// What a player keeps across their characters, as the backend stores it: the save parts are
    /// JSON blobs, read through the property of the same name (a blank blob reads as a new part).
    /// </summary>
    public sealed class PlayerDataWrapper : PlayerDataWrapper.IReadonly
    {
        public int premiumCurrency;
        public int onlineSessionCount;
        public bool isCheater;
        public string[] cosmeticItemIds = new string[0];
        public string[] battlePassItemIds = new string[0];
        public string statsJson = string.Empty;
        public string boostedXpJson = string.Empty;
        public string cosmeticVaultJson = string.Empty;
        public string recordsJson = string.Empty;
        public string seasonsJson = string.Empty;
        public string playerResetJson = string.Empty;

        [JsonIgnore] public StatsWrapper Stats => SaveJson.Parse(statsJson, () => new StatsWrapper());
        [JsonIgnore] public BoostedXpWrapper BoostedXp => SaveJson.Parse(boostedXpJson, () => new BoostedXpWrapper());
        [JsonIgnore] public CosmeticVaultWrapper CosmeticVault => SaveJson.Parse(cosmeticVaultJson, () => new CosmeticVaultWrapper());
        [JsonIgnore] public RecordsWrapper Records => SaveJson.Parse(recordsJson, () => new RecordsWrapper());
        [JsonIgnore] public SeasonsWrapper Seasons => SaveJson.Parse(seasonsJson, () => new SeasonsWrapper());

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
