// Stand-in for the client's network manager (no world server here): the server messages received, which the systems take by type.
using System.Collections.Generic;
using LansaLix.Ares.Networking;

namespace LansaLix
{
    public sealed class NetworkManager
    {
        private readonly List<ServerMessage> received = new List<ServerMessage>();

        public void ReceiveServerMessage(ServerMessage message)
        {
            received.Add(message);
        }

        /// <summary>
        /// Takes the oldest received message of the type, or null when there is none.
        /// </summary>
        public T CheckForServerMessage<T>(FbServerMessageType type) where T : class
        {
            int index = received.FindIndex(message => message.message.Type == type);
            if (index < 0)
            {
                return null;
            }
            ServerMessage found = received[index];
            received.RemoveAt(index);
            return found.message.As<T>();
        }
    }
}
