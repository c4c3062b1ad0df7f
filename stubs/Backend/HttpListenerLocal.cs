// Stand-in for the mock backend's local HTTP listener (no sockets here): the controllers that answer the requests sent to its ports, and the requests that go to them. A save of a player's part goes to each controller that keeps a player's save.
using System;
using System.Collections.Generic;
using System.Linq;
using LansaLix.Ares.Networking;

namespace LansaLix
{
    /// <summary>
    /// The ports a local listener and the requests to it share.
    /// </summary>
    public sealed class MockNetworkPorts
    {
        /// <summary>
        /// The listener started on the ports; none before.
        /// </summary>
        public HttpListenerLocal Listener { get; set; }
    }

    /// <summary>
    /// A controller of the mock backend that keeps a player's save: it takes the parts saved.
    /// </summary>
    public interface IMockDataControllerPlayerSave
    {
        void SavePlayer(Action<PlayerDataWrapper, CharacterSheetWrapper> write);
    }

    public sealed class HttpListenerLocal
    {
        private readonly MockNetworkPorts ports;
        private readonly List<object> controllers = new List<object>();

        public HttpListenerLocal(MockNetworkPorts ports)
        {
            this.ports = ports;
        }

        public void Start()
        {
            ports.Listener = this;
        }

        public void AddController(object controller)
        {
            controllers.Add(controller);
        }

        public void SavePlayer(Action<PlayerDataWrapper, CharacterSheetWrapper> write)
        {
            foreach (IMockDataControllerPlayerSave controller in controllers.OfType<IMockDataControllerPlayerSave>())
            {
                controller.SavePlayer(write);
            }
        }
    }

    /// <summary>
    /// Requests to a local listener; it announces no daily challenge.
    /// </summary>
    public sealed partial class LocalHttpRequest : IHttpRequest
    {
        private readonly MockNetworkPorts ports;

        public LocalHttpRequest(MockNetworkPorts ports)
        {
            this.ports = ports;
        }

        public DateTime GetNewDailyChallengeAvailableDateTimeUtc() => DateTime.MaxValue;

        public void ResetNewDailyChallengeAvailableDateTimeUtc()
        {
        }

        /// <summary>
        /// Sends the save of a player's part to the listener on the ports; none takes it before
        /// the listener starts.
        /// </summary>
        public void SavePlayer(Action<PlayerDataWrapper, CharacterSheetWrapper> write)
        {
            ports.Listener?.SavePlayer(write);
        }
    }
}
