// Stand-in for the client's chat and websocket layer (no chat server here): the chat channels joined and the messages sent, kept in order.
using System.Collections.Generic;
using LansaLix.Ares.Networking;

namespace LansaLix
{
    public enum ChatSystemFilterType
    {
        AlwaysOn,
    }

    public static class MessagingSystem
    {
        public enum ChatLogBufferType
        {
            Party,
        }

        public sealed class State
        {
            public HashSet<string> JoinedChannels { get; } = new HashSet<string>();
            public List<(string type, string partyId, MsgLocalizedText text)> Sent { get; } = new List<(string, string, MsgLocalizedText)>();

            public void JoinChatChannel(string channel, ChatLogBufferType bufferType) => JoinedChannels.Add(channel);

            public void LeaveChatChannel(string channel, ChatLogBufferType bufferType) => JoinedChannels.Remove(channel);

            public void SendLocalGeneralMessage(MsgLocalizedText text, string channel = "") => Sent.Add((nameof(SendLocalGeneralMessage), channel, text));

            public void SendPartyInvite(string partyId, string playerId, string fromDisplayName, string gameSessionId) => Sent.Add((nameof(SendPartyInvite), partyId, null));

            public void SendPartyInviteAccept(string partyId, PartyMember[] members, string displayName) => Sent.Add((nameof(SendPartyInviteAccept), partyId, null));

            public void SendPartyInviteReject(string partyId, string toConnectionId, MsgLocalizedText text) => Sent.Add((nameof(SendPartyInviteReject), partyId, text));

            public void SendPartyLeave(string partyId, PartyMember[] members, string displayName) => Sent.Add((nameof(SendPartyLeave), partyId, null));

            public void SendPartyChangeWorld(string partyId, PartyMember[] members) => Sent.Add((nameof(SendPartyChangeWorld), partyId, null));

            public void SendPartyJoinAndJoinRun(string partyId, PartyMember[] members, string displayName) => Sent.Add((nameof(SendPartyJoinAndJoinRun), partyId, null));

            public void SendPartyNotification(string partyId, PartyMember[] members, MsgLocalizedText text, string additionalAction) => Sent.Add((nameof(SendPartyNotification), partyId, text));

            /// <summary>
            /// A notification a local server would relay, sent the same way.
            /// </summary>
            public void MockSendPartyNotification(string partyId, PartyMember[] members, MsgLocalizedText text, ServerConfig.ServerType serverType, string additionalAction) => Sent.Add((nameof(SendPartyNotification), partyId, text));
        }
    }
}
