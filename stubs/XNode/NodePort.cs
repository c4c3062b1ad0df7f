// Stand-in for the xNode library: a port of a node and its connections to ports of other nodes.
using System.Collections.Generic;

namespace XNode
{
    public class NodePort
    {
        private readonly List<NodePort> connections = new List<NodePort>();
        private readonly Node.ConnectionType connectionType;

        public NodePort(string fieldName, Node.ConnectionType connectionType, Node node)
        {
            this.fieldName = fieldName;
            this.connectionType = connectionType;
            this.node = node;
        }

        public string fieldName { get; }
        public Node node { get; }
        public int ConnectionCount => connections.Count;

        public NodePort GetConnection(int i) => connections[i];

        /// <summary>
        /// Connects both ports to each other. A port that takes one connection (Override) drops the
        /// one it had.
        /// </summary>
        public void Connect(NodePort port)
        {
            if (connectionType == Node.ConnectionType.Override)
                ClearConnections();
            if (port.connectionType == Node.ConnectionType.Override)
                port.ClearConnections();
            connections.Add(port);
            port.connections.Add(this);
        }

        private void ClearConnections()
        {
            foreach (NodePort other in connections)
                other.connections.Remove(this);
            connections.Clear();
        }
    }
}
