/*
 * Routes the action graph's control flow to one of two exits based on the boolean read from the
 * "input" port. Resolve hands off to GetExitNode, which reads that bool and then looks up only the
 * chosen exit port, exitTrue or exitFalse. The node linked to that port is returned as the next
 * node. The result is null when the chosen port is missing, unconnected or linked to a node that
 * is not an ActionNodeBase.
 */
using System;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.FlowNodes
{
    public class BoolFlowControlNode : ActionNodeBase
    {
        /// <summary>
        /// Override connection type makes a new link replace the old one, so each of these ports
        /// holds at most one connection.
        /// </summary>
        [SerializeField, Input( ShowBackingValue.Unconnected, connectionType = ConnectionType.Override )]
        private PortControl enter = new PortControl();
        [SerializeField, Input( ShowBackingValue.Unconnected, connectionType = ConnectionType.Override )]
        private PortBool input = new PortBool();
        /// <summary>
        /// With Override there is at most one link here, so GetConnection(0) below is the whole
        /// set.
        /// </summary>
        [SerializeField, Output( ShowBackingValue.Never, connectionType = ConnectionType.Override )]
        private PortControl exitTrue = new PortControl();
        [SerializeField, Output( ShowBackingValue.Never, connectionType = ConnectionType.Override )]
        private PortControl exitFalse = new PortControl();
        
        public override String GetDescription()
        {
            return "Controls flow of graph based on boolean input.";
        }
        
        /// <summary>
        /// The returned node is the next one to run; this node makes no world state changes of its
        /// own.
        /// </summary>
        public override ActionNodeBase Resolve( ActionNodeMethodParameters methodParams, WorldStateChanges worldStateChanges )
        {
            return GetExitNode( methodParams );
        }

        protected override ActionNodeBase GetExitNode( ActionNodeMethodParameters methodParams )
        {
            // The bool is read once per call, and only the matching exit lookup runs.
            return GetPortBool( "input", methodParams ) ? GetTrueExitNode() : GetFalseExitNode();
        }
        

        private ActionNodeBase GetTrueExitNode()
        {
            var trueExitPort = GetPort( "exitTrue" );
            // An unconnected true branch yields null rather than falling through to the false
            // branch.
            if( trueExitPort != null && trueExitPort.ConnectionCount > 0 )
            {
                // The as cast yields null if the linked node is not an ActionNodeBase.
                ActionNodeBase trueNode = trueExitPort.GetConnection( 0 ).node as ActionNodeBase;
                return trueNode;
            }
            return null;
        }

        private ActionNodeBase GetFalseExitNode()
        {
            var falseExitPort = GetPort( "exitFalse" );
            // Mirrors the true branch: a missing or unconnected false port gives null.
            if( falseExitPort != null && falseExitPort.ConnectionCount > 0 )
            {
                ActionNodeBase falseNode = falseExitPort.GetConnection( 0 ).node as ActionNodeBase;
                return falseNode;
            }
            return null;
        }

    }
}
