/*
 * Holds the logged-in player's and current character's ids and names. Readers get a read-only
 * interface; the writable interface adds only renaming of the character.
 */
namespace LansaLix
{
    public interface IPlayerAccountSystemStateReadonly
    {
        string PlayerId { get; }
        string PlayerDisplayName { get; }
        string CurrentCharacterId { get; }
        string CurrentCharacterDisplayName { get; }
    }

    public interface IPlayerAccountSystemState : IPlayerAccountSystemStateReadonly
    {
        void SetCurrentCharacterDisplayName(string displayName);
    }

    public static class PlayerAccountSystem
    {
        /// <summary>
        /// The logged-in player and the character they play.
        /// </summary>
        public sealed class State : IPlayerAccountSystemState
        {
            /// <summary>
            /// All four start empty rather than null, so reads before LogIn give empty strings.
            /// </summary>
            public string PlayerId { get; private set; } = string.Empty;
            public string PlayerDisplayName { get; private set; } = string.Empty;
            public string CurrentCharacterId { get; private set; } = string.Empty;
            public string CurrentCharacterDisplayName { get; private set; } = string.Empty;

            /// <summary>
            /// Sets all four values at once; ids change only here.
            /// </summary>
            public void LogIn(string playerId, string playerDisplayName, string characterId, string characterDisplayName)
            {
                PlayerId = playerId;
                PlayerDisplayName = playerDisplayName;
                CurrentCharacterId = characterId;
                CurrentCharacterDisplayName = characterDisplayName;
            }

            /// <summary>
            /// Only the display name changes; the character id stays as LogIn set it.
            /// </summary>
            public void SetCurrentCharacterDisplayName(string displayName)
            {
                CurrentCharacterDisplayName = displayName;
            }
        }
    }
}
