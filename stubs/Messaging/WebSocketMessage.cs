// Stand-in for the chat server's websocket messages (not here): the fields of the incoming messages the client reads.
namespace LansaLix
{
    public static partial class WebSocketMessage
    {
        public enum ChatMode
        {
            Local,
        }

        public sealed class ChatMessageIncoming
        {
            public string mode;
            public string channel;
            public string message;
            public MsgLocalizedText locMessage;
        }

        public sealed class PartyInviteIncoming
        {
            public string partyId;
            public string fromConnectionId;
            public string fromDisplayName;
            public string gameSessionId;
            public string channel;
            public string message;
            public MsgLocalizedText locMessage;
        }
    }
}
