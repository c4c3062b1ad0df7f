/*
 * Chat-related events, each built only through its static Create; private setters keep the values
 * fixed once created. A slash command carries the command and its text. The received-message
 * events carry the incoming message and the filter it belongs to. The friends-list request carries
 * nothing.
 */
namespace LansaLix.EcsEventSystem
{
    /// <summary>
    /// A slash command typed in the chat, with the text after it.
    /// </summary>
    public sealed class EventSlashCommand : Event
    {
        public enum SlashCommand
        {
            Invite,
            Kick,
            Leave,
            PartyName,
            Block,
            Unblock,
            Report,
        }

        public SlashCommand Command { get; private set; }
        public string Argument { get; private set; }

        public static EventSlashCommand Create(SlashCommand command, string argument)
        {
            // The argument is stored as given, unparsed.
            return new EventSlashCommand { Command = command, Argument = argument };
        }
    }

    /// <summary>
    /// A chat message shown to this player only.
    /// </summary>
    public sealed class EventReceiveLocalChatMessage : Event
    {
        public WebSocketMessage.ChatMessageIncoming Message { get; private set; }
        public ChatSystemFilterType FilterType { get; private set; }

        public static EventReceiveLocalChatMessage Create(WebSocketMessage.ChatMessageIncoming message, ChatSystemFilterType filterType)
        {
            return new EventReceiveLocalChatMessage { Message = message, FilterType = filterType };
        }
    }

    /// <summary>
    /// Has the same fields as EventReceiveLocalChatMessage; handlers tell the two apart by the
    /// event type.
    /// </summary>
    public sealed class EventReceiveChatMessage : Event
    {
        public WebSocketMessage.ChatMessageIncoming Message { get; private set; }
        public ChatSystemFilterType FilterType { get; private set; }

        public static EventReceiveChatMessage Create(WebSocketMessage.ChatMessageIncoming message, ChatSystemFilterType filterType)
        {
            return new EventReceiveChatMessage { Message = message, FilterType = filterType };
        }
    }

    public sealed class EventRequestFriendsList : Event
    {
        /// <summary>
        /// Carries no data; the event's type alone is the request.
        /// </summary>
        public static EventRequestFriendsList Create() => new EventRequestFriendsList();
    }
}
