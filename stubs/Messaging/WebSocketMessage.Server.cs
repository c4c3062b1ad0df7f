// Stand-in for the chat server's websocket messages (continued; not here): the player and character a message names, as the world server lists them.
namespace LansaLix
{
    public static partial class WebSocketMessage
    {
        public sealed class PlayerCharacter
        {
            public string playerId;
            public string characterId;
        }
    }
}
