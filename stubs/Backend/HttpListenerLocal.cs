// Stand-in for the mock backend's local HTTP listener (no sockets here): the controllers that answer the requests sent to its ports, and the requests that go to them.
using System;
using System.Collections.Generic;

namespace LansaLix
{
    /// <summary>
    /// The ports a local listener and the requests to it share.
    /// </summary>
    public sealed class MockNetworkPorts
    {
    }

    public sealed class HttpListenerLocal
    {
        private readonly MockNetworkPorts ports;
        private readonly List<object> controllers = new List<object>();
        private bool isListening;

        public HttpListenerLocal(MockNetworkPorts ports)
        {
            this.ports = ports;
        }

        public void Start()
        {
            isListening = true;
        }

        public void AddController(object controller)
        {
            controllers.Add(controller);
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
    }
}
