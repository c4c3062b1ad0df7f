/*
 * The node where graph resolution starts, limited to one per graph. Resolving it does no work of
 * its own and just returns whatever GetExitNode() yields for its single exit control port.
 */
using LansaLix;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.SetupNodes
{
    [Node.NodeTint("#00A000"), Node.DisallowMultipleNodes(1)]
    public sealed class ActionNodeEntry : ActionNodeBase
    {
        public override string GetDescription()
        {
            return "Every graph should have 1 ActionNodeEntry\nThis is where resolution begins.";
        }

        /// <summary>
        /// Neither the parameters nor the worldStateChanges are touched here. This node only steers
        /// control, it never changes state.
        /// </summary>
        public override ActionNodeBase Resolve(ActionNodeMethodParameters methodParams, WorldStateChanges worldStateChanges)
        {
            return GetExitNode();
        }

        /// <summary>
        /// Override lets the exit port hold at most one connection, so starting the graph leads to
        /// a single next node.
        /// </summary>
        [Output(connectionType: ConnectionType.Override), SerializeField] private PortControl exit = new();
    }
}
