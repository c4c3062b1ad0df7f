using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using LansaLix.Ares.Networking;

namespace LansaLix.Networking
{
    /// <summary>
    /// Carries the world server's datagrams over UDP on 127.0.0.1. Each address it hears from is a
    /// client, numbered from 1 in the order heard; a client the server removes is forgotten, so a
    /// later datagram from its address comes from a new client.
    /// </summary>
    public sealed class UdpWorldServerHost : IServerCalledByWorldServer, IDisposable
    {
        private readonly UdpClient udp;
        private readonly Dictionary<uint, IPEndPoint> endPoints = new Dictionary<uint, IPEndPoint>();
        private readonly Dictionary<IPEndPoint, uint> clientIds = new Dictionary<IPEndPoint, uint>();
        private uint lastClientId;

        public uint NumBytesSent { get; private set; }
        public uint NumBytesReceived { get; private set; }

        /// <summary>
        /// Port 0 takes any free port; Port tells which.
        /// </summary>
        public UdpWorldServerHost(int port)
        {
            udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
        }

        public int Port => ((IPEndPoint)udp.Client.LocalEndPoint).Port;

        public void WaitForData(int milliseconds)
        {
            udp.Client.Poll(milliseconds * 1000, SelectMode.SelectRead);
        }

        public bool TryReceive(out uint clientId, out byte[] bytes)
        {
            clientId = 0;
            bytes = null;
            // a datagram of 0 bytes is taken off the socket like any other
            if (!udp.Client.Poll(0, SelectMode.SelectRead))
            {
                return false;
            }

            IPEndPoint from = null;
            bytes = udp.Receive(ref from);
            NumBytesReceived += (uint)bytes.Length;
            if (!clientIds.TryGetValue(from, out clientId))
            {
                clientId = ++lastClientId;
                clientIds.Add(from, clientId);
                endPoints.Add(clientId, from);
                Log.Info(LogGroups.Networking, $"Client {clientId} is {from}");
            }
            return true;
        }

        /// <summary>
        /// A client no longer held is not sent to.
        /// </summary>
        public void Send(uint clientId, byte[] bytes)
        {
            if (endPoints.TryGetValue(clientId, out IPEndPoint to))
            {
                udp.Send(bytes, bytes.Length, to);
                NumBytesSent += (uint)bytes.Length;
            }
        }

        public void RemoveClient(uint clientId, DisconnectReason reason)
        {
            if (endPoints.Remove(clientId, out IPEndPoint endPoint))
            {
                clientIds.Remove(endPoint);
                Log.Info(LogGroups.Networking, $"Client {clientId} ({endPoint}) removed: {reason}");
            }
        }

        public void Dispose()
        {
            udp.Dispose();
        }
    }
}
