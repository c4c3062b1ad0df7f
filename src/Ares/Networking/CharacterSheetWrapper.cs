/*
 * A character sheet as the backend sends it, with each part of the save held as a JSON string
 * inside the outer JSON and turned into its wrapper only when read. The outer fields carry no
 * JsonProperty, so their own names are the keys. The parsing properties are JsonIgnore, so
 * serializing a sheet writes only the raw strings.
 */
using Newtonsoft.Json;

namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// One character of a player, as the backend stores it: each part of the save is a JSON blob
    /// of its own, read through the property of the same name (a blank blob reads as a new part).
    /// </summary>
    public sealed class CharacterSheetWrapper
    {
        public string playerId = string.Empty;
        public string characterId = string.Empty;
        public string characterIdentityJson = string.Empty;
        public string characterClassJson = string.Empty;
        public string statsJson = string.Empty;
        public string inventoryJson = string.Empty;
        public string lootJson = string.Empty;
        public string recordsJson = string.Empty;
        public string questsJson = string.Empty;
        public string friendshipJson = string.Empty;
        public string analyticsReferenceJson = string.Empty;
        /// <summary>
        /// Empty arrays by default, so a sheet whose JSON lacks these keys still has no null
        /// arrays.
        /// </summary>
        public string[] cosmeticItemIds = new string[0];
        public string[] newDefaultCosmeticItemIds = new string[0];
        public string[] battlePassItemIds = new string[0];
        public PendingPlayerRecord[] pendingPlayerRecords = new PendingPlayerRecord[0];
        public int saveGameId;

        /// <summary>
        /// Each read parses the string again and returns a new object. Edits to that object do not
        /// reach the string, which must be set anew to change the sheet.
        /// </summary>
        [JsonIgnore] public CharacterIdentityWrapper CharacterIdentity => SaveJson.Parse(characterIdentityJson, () => new CharacterIdentityWrapper(0, string.Empty));
        [JsonIgnore] public CharacterClassWrapper CharacterClass => SaveJson.Parse(characterClassJson, () => new CharacterClassWrapper());
        [JsonIgnore] public StatsWrapper Stats => SaveJson.Parse(statsJson, () => new StatsWrapper());
        [JsonIgnore] public InventoryWrapper Inventory => SaveJson.Parse(inventoryJson, () => new InventoryWrapper());
        [JsonIgnore] public LootWrapper Loot => SaveJson.Parse(lootJson, () => new LootWrapper());
        [JsonIgnore] public RecordsWrapper Records => SaveJson.Parse(recordsJson, () => new RecordsWrapper());
        [JsonIgnore] public QuestsWrapper Quests => SaveJson.Parse(questsJson, () => new QuestsWrapper());
        [JsonIgnore] public FriendshipWrapper Friendship => SaveJson.Parse(friendshipJson, () => new FriendshipWrapper());
        [JsonIgnore] public AnalyticsReferenceWrapper AnalyticsReference => SaveJson.Parse(analyticsReferenceJson, () => new AnalyticsReferenceWrapper());
    }

    internal static class SaveJson
    {
        public static T Parse<T>(string json, System.Func<T> createNew)
        {
            // Only a null or empty string takes the factory; whitespace or any other text goes to
            // the deserializer.
            return string.IsNullOrEmpty(json) ? createNew() : JsonSerializerShared.Deserialize<T>(json);
        }
    }
}
