/*
 * Routes control flow by an integer. Resolve reads the input port and returns the node connected
 * to the matching numbered output, Zero through Ten, or to Default for any other value. Resolve
 * adds nothing to worldStateChanges, so the node only chooses the next node. Each case looks up
 * its port by a field-name string and follows that port's first connection. If the matching port
 * is unconnected, the result is null and Default is not tried.
 */
using UnityEngine;
using XNode;

namespace LansaLix.Ares.FlowNodes
{
    public class IntSwitchNode : ActionNodeBase
    {
        /// <summary>
        /// This is the control-flow input side; the routing below depends only on the integer port.
        /// </summary>
        [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override), SerializeField]
        private PortControl enter = new PortControl();

        [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override), SerializeField]
        private PortInteger input = new PortInteger();

        /// <summary>
        /// The Override connection type keeps each output to one connection, so GetConnection(0)
        /// below is that output's only target.
        /// </summary>
        [Output(backingValue = ShowBackingValue.Never, connectionType = ConnectionType.Override), SerializeField]
        private PortControl Zero = new PortControl();

        [Output(backingValue = ShowBackingValue.Never, connectionType = ConnectionType.Override), SerializeField]
        private PortControl One = new PortControl();

        [Output(backingValue = ShowBackingValue.Never, connectionType = ConnectionType.Override), SerializeField]
        private PortControl Two = new PortControl();

        [Output(backingValue = ShowBackingValue.Never, connectionType = ConnectionType.Override), SerializeField]
        private PortControl Three = new PortControl();

        [Output(backingValue = ShowBackingValue.Never, connectionType = ConnectionType.Override), SerializeField]
        private PortControl Four = new PortControl();

        [Output(backingValue = ShowBackingValue.Never, connectionType = ConnectionType.Override), SerializeField]
        private PortControl Five = new PortControl();

        [Output(backingValue = ShowBackingValue.Never, connectionType = ConnectionType.Override), SerializeField]
        private PortControl Six = new PortControl();

        [Output(backingValue = ShowBackingValue.Never, connectionType = ConnectionType.Override), SerializeField]
        private PortControl Seven = new PortControl();

        [Output(backingValue = ShowBackingValue.Never, connectionType = ConnectionType.Override), SerializeField]
        private PortControl Eight = new PortControl();

        [Output(backingValue = ShowBackingValue.Never, connectionType = ConnectionType.Override), SerializeField]
        private PortControl Nine = new PortControl();

        [Output(backingValue = ShowBackingValue.Never, connectionType = ConnectionType.Override), SerializeField]
        private PortControl Ten = new PortControl();

        [Output(backingValue = ShowBackingValue.Never, connectionType = ConnectionType.Override), SerializeField]
        private PortControl Default = new PortControl();

        public override string GetDescription()
        {
            return "Controls flow of graph based on switch statement.";
        }

        /// <summary>
        /// Passes straight to GetExitNode and leaves worldStateChanges untouched.
        /// </summary>
        public override ActionNodeBase Resolve(ActionNodeMethodParameters methodParams, WorldStateChanges worldStateChanges)
        {
            return GetExitNode(methodParams);
        }

        protected override ActionNodeBase GetExitNode(ActionNodeMethodParameters methodParams)
        {
            // Example: input 4 leads to the node on Four, and 11 or -1 leads to the node on
            // Default.
            int value = GetPortInteger("input", methodParams);

            return GetExitNode(value);
        }

        /// <summary>
        /// The port names are string literals that match the PascalCase field names, so a renamed
        /// field no longer matches its case. The null checks cover a port that GetPort cannot find.
        /// </summary>
        private ActionNodeBase GetExitNode(int value)
        {
            switch (value)
            {
                case 0:
                    NodePort zeroPort = GetPort("Zero");
                    if (zeroPort != null && zeroPort.ConnectionCount > 0)
                    {
                        // The cast gives null when the connected node is not an ActionNodeBase,
                        // and that null is returned as the exit.
                        return zeroPort.GetConnection(0).node as ActionNodeBase;
                    }
                    // Breaking here returns null for an unconnected numbered port even when
                    // Default is connected. For example, input 3 with Three unconnected returns
                    // null.
                    break;

                case 1:
                    NodePort onePort = GetPort("One");
                    if (onePort != null && onePort.ConnectionCount > 0)
                    {
                        return onePort.GetConnection(0).node as ActionNodeBase;
                    }
                    break;

                case 2:
                    NodePort twoPort = GetPort("Two");
                    if (twoPort != null && twoPort.ConnectionCount > 0)
                    {
                        return twoPort.GetConnection(0).node as ActionNodeBase;
                    }
                    break;

                case 3:
                    NodePort threePort = GetPort("Three");
                    if (threePort != null && threePort.ConnectionCount > 0)
                    {
                        return threePort.GetConnection(0).node as ActionNodeBase;
                    }
                    break;

                case 4:
                    NodePort fourPort = GetPort("Four");
                    if (fourPort != null && fourPort.ConnectionCount > 0)
                    {
                        return fourPort.GetConnection(0).node as ActionNodeBase;
                    }
                    break;

                case 5:
                    NodePort fivePort = GetPort("Five");
                    if (fivePort != null && fivePort.ConnectionCount > 0)
                    {
                        return fivePort.GetConnection(0).node as ActionNodeBase;
                    }
                    break;

                case 6:
                    NodePort sixPort = GetPort("Six");
                    if (sixPort != null && sixPort.ConnectionCount > 0)
                    {
                        return sixPort.GetConnection(0).node as ActionNodeBase;
                    }
                    break;

                case 7:
                    NodePort sevenPort = GetPort("Seven");
                    if (sevenPort != null && sevenPort.ConnectionCount > 0)
                    {
                        return sevenPort.GetConnection(0).node as ActionNodeBase;
                    }
                    break;

                case 8:
                    NodePort eightPort = GetPort("Eight");
                    if (eightPort != null && eightPort.ConnectionCount > 0)
                    {
                        return eightPort.GetConnection(0).node as ActionNodeBase;
                    }
                    break;

                case 9:
                    NodePort ninePort = GetPort("Nine");
                    if (ninePort != null && ninePort.ConnectionCount > 0)
                    {
                        return ninePort.GetConnection(0).node as ActionNodeBase;
                    }
                    break;

                case 10:
                    NodePort tenPort = GetPort("Ten");
                    if (tenPort != null && tenPort.ConnectionCount > 0)
                    {
                        return tenPort.GetConnection(0).node as ActionNodeBase;
                    }
                    break;

                // Covers every negative value and every value above 10.
                default:
                    NodePort defaultPort = GetPort("Default");
                    if (defaultPort != null && defaultPort.ConnectionCount > 0)
                    {
                        return defaultPort.GetConnection(0).node as ActionNodeBase;
                    }
                    break;
            }

            // This line is reached only when the selected port is missing or has no connection,
            // and no other port is tried as a fallback.
            return null;
        }
    }
}
