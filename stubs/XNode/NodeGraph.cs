// Stand-in for the xNode library: a graph of nodes, as an asset: its nodes and the connections
// between their ports, as the data loader fills them; once loaded, it connects the ports.
using System;
using System.Collections.Generic;

namespace XNode
{
    public abstract class NodeGraph : UnityEngine.ScriptableObject, UnityEngine.ISerializationCallbackReceiver
    {
        public List<Node> nodes = new List<Node>();
        [UnityEngine.SerializeField] private List<PortConnection> connections = new List<PortConnection>();

        public void OnAfterDeserialize()
        {
            foreach (PortConnection connection in connections)
                connection.output.GetPort(connection.outputPort).Connect(connection.input.GetPort(connection.inputPort));
        }

        /// <summary>
        /// An output port of one node connected to an input port of another, each port named by its
        /// field.
        /// </summary>
        [Serializable]
        private sealed class PortConnection
        {
            public Node output;
            public string outputPort;
            public Node input;
            public string inputPort;
        }
    }
}
