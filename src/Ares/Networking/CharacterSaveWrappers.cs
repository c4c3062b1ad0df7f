/*
 * JSON shapes for the parts of a character's save, read and written through Newtonsoft.Json. Each
 * JsonProperty fixes the key a field is stored under. A C# field can therefore be renamed without
 * touching stored data, but changing a key string loses the values saved under the old key. The
 * wrappers that implement IPlayerSaveJsonBlob each carry a version number. Every class has a
 * parameterless constructor, which the serializer can use before filling in the fields, and most
 * also have one that sets every field.
 */
using System;
using Newtonsoft.Json;

namespace LansaLix.Ares.Networking
{
    [Serializable]
    public sealed class Loot
    {
        [JsonProperty("id")]
        public string lootId = string.Empty;
    }

    /// <summary>
    /// The loot tables a character has had its first-time loot from.
    /// </summary>
    public sealed class LootWrapper : IPlayerSaveJsonBlob
    {
        [JsonProperty("ver")]
        public int version;
        /// <summary>
        /// Starts as an empty array, so a new wrapper, or a blob without the ftl key, has no null
        /// array.
        /// </summary>
        [JsonProperty("ftl")]
        public Loot[] firstTimeLoot = new Loot[0];

        public LootWrapper()
        {
        }

        public LootWrapper(int setVersion, Loot[] setFirstTimeLoot)
        {
            version = setVersion;
            // The caller's array is stored as it is, not copied, so later changes to that array
            // show in this wrapper.
            firstTimeLoot = setFirstTimeLoot;
        }
    }

    public sealed class BoostedXpWrapper : IPlayerSaveJsonBlob
    {
        [JsonProperty("ver")]
        public int version;
        [JsonProperty("bxe")]
        public int boostedXpEarned;
        /// <summary>
        /// Starts at -1, which is no day of any year, so a new wrapper or a blob lacking the lad
        /// key can be told apart from one with a real award day.
        /// </summary>
        [JsonProperty("lad")]
        public int boostedXpLastAwardDayOfYear = -1;
        [JsonProperty("pdd")]
        public int boostedXpAccrualPartialDayDeduction;
        [JsonProperty("dcb")]
        public long startTimeSecondsForLastDailyChallengeXpBoost;

        public BoostedXpWrapper()
        {
        }

        /// <summary>
        /// Every field is set from its argument, so the -1 default for the last award day holds
        /// only for wrappers built with the parameterless constructor or read from JSON without
        /// that key.
        /// </summary>
        public BoostedXpWrapper(int setVersion, int setBoostedXpEarned, int setLastAwardDayOfYear, int setPartialDayDeduction, long setStartTimeSecondsForLastDailyChallengeXpBoost)
        {
            version = setVersion;
            boostedXpEarned = setBoostedXpEarned;
            boostedXpLastAwardDayOfYear = setLastAwardDayOfYear;
            boostedXpAccrualPartialDayDeduction = setPartialDayDeduction;
            startTimeSecondsForLastDailyChallengeXpBoost = setStartTimeSecondsForLastDailyChallengeXpBoost;
        }
    }

    /// <summary>
    /// One entry of the vault history, pairing a day of the year with a count; it is marked
    /// Serializable as well as given JSON keys.
    /// </summary>
    [Serializable]
    public sealed class CosmeticVaultHistoryEntryWrapper
    {
        [JsonProperty("day")]
        public int dayOfYear;
        [JsonProperty("num")]
        public int numVaultsSeen;

        public CosmeticVaultHistoryEntryWrapper()
        {
        }

        public CosmeticVaultHistoryEntryWrapper(int setDayOfYear, int setNumVaultsSeen)
        {
            dayOfYear = setDayOfYear;
            numVaultsSeen = setNumVaultsSeen;
        }
    }

    public sealed class CosmeticVaultWrapper : IPlayerSaveJsonBlob
    {
        [JsonProperty("ver")]
        public int version;
        [JsonProperty("dls")]
        public int dayLastVaultSeen;
        [JsonProperty("gfs")]
        public int guardiansFoughtSinceLastVaultSeen;
        /// <summary>
        /// Empty by default; the four-argument constructor stores the caller's array without
        /// copying it.
        /// </summary>
        [JsonProperty("his")]
        public CosmeticVaultHistoryEntryWrapper[] vaultHistory = new CosmeticVaultHistoryEntryWrapper[0];

        public CosmeticVaultWrapper()
        {
        }

        public CosmeticVaultWrapper(int setVersion, int setDayLastVaultSeen, int setGuardiansFoughtSinceLastVaultSeen, CosmeticVaultHistoryEntryWrapper[] setVaultHistory)
        {
            version = setVersion;
            dayLastVaultSeen = setDayLastVaultSeen;
            guardiansFoughtSinceLastVaultSeen = setGuardiansFoughtSinceLastVaultSeen;
            vaultHistory = setVaultHistory;
        }
    }

    public sealed class CharacterClassWrapper : IPlayerSaveJsonBlob
    {
        [JsonProperty("ver")]
        public int version;
        /// <summary>
        /// This field and the one below default to empty strings, not null, when the blob omits
        /// their keys.
        /// </summary>
        [JsonProperty("id")]
        public string id = string.Empty;
        [JsonProperty("dcr")]
        public string characterClassIdForDailyChallengeRestoration = string.Empty;

        public CharacterClassWrapper()
        {
        }

        public CharacterClassWrapper(int setVersion, string setId, string setCharacterClassIdForDailyChallengeRestoration)
        {
            version = setVersion;
            id = setId;
            characterClassIdForDailyChallengeRestoration = setCharacterClassIdForDailyChallengeRestoration;
        }
    }

    /// <summary>
    /// A character's friendship with one NPC.
    /// </summary>
    [Serializable]
    public sealed class FriendshipState
    {
        [JsonProperty("npc")]
        public string npcGuid = string.Empty;
        [JsonProperty("pts")]
        public int friendshipPoints;
        [JsonProperty("lev")]
        public int friendshipLevel;

        public FriendshipState()
        {
        }

        public FriendshipState(string setNpcGuid, int setFriendshipPoints, int setFriendshipLevel)
        {
            npcGuid = setNpcGuid;
            friendshipPoints = setFriendshipPoints;
            friendshipLevel = setFriendshipLevel;
        }
    }

    public sealed class FriendshipWrapper : IPlayerSaveJsonBlob
    {
        [JsonProperty("ver")]
        public int version;
        /// <summary>
        /// Nothing here keeps the entries unique per npcGuid, so two states for the same NPC can
        /// both be stored.
        /// </summary>
        [JsonProperty("fri")]
        public FriendshipState[] friendshipStates = new FriendshipState[0];

        public FriendshipWrapper()
        {
        }

        public FriendshipWrapper(int setVersion, FriendshipState[] setFriendshipStates)
        {
            version = setVersion;
            friendshipStates = setFriendshipStates;
        }
    }

    /// <summary>
    /// Sent when a player's data was reset; it carries nothing but its version.
    /// </summary>
    public sealed class PlayerResetWrapper : IPlayerSaveJsonBlob
    {
        [JsonProperty("ver")]
        public int version;

        public PlayerResetWrapper()
        {
        }

        public PlayerResetWrapper(int setVersion)
        {
            version = setVersion;
        }
    }

    /// <summary>
    /// A player record change the backend queued for the server to make: UPDATE or RESET.
    /// </summary>
    [Serializable]
    public sealed class PendingPlayerRecord
    {
        /// <summary>
        /// These fields have no JsonProperty, so the serializer uses the field names themselves as
        /// keys, as it also does in AnalyticsReferenceWrapper.
        /// </summary>
        public string operation = string.Empty;
        public string playerRecordGuid = string.Empty;
    }

    /// <summary>
    /// Analytics the backend keeps for a character between sessions.
    /// </summary>
    [Serializable]
    public sealed class AnalyticsReferenceWrapper
    {
        /// <summary>
        /// A whole number of seconds, held as a long.
        /// </summary>
        public long currentLevelDurationSeconds;
    }
}
