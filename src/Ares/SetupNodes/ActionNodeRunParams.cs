/*
 * A node that exposes run-level values to the graph, with one integer port that reports party
 * size. Unlike most setup nodes here, it does not restrict how many copies a graph may contain.
 */
using LansaLix;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.SetupNodes
{
    [Node.NodeTint("#A0A000")]
    public sealed class ActionNodeRunParams : ActionNodeBase, IActionNodeInteger
    {
        [Output(connectionType: ConnectionType.Multiple), SerializeField] private PortInteger partySize = new();
        
        public override string GetDescription()
        {
            return "Returns information about the active run.";
        }

        public int GetInteger(string portName, ActionNodeMethodParameters methodParams)
        {
            switch (portName)
            {
                case "partySize":
                    // Party size is taken as the world generation's maximum player count, not a
                    // count of players currently present.
                    return methodParams.worldStateRo.GetWorldGenerationDBRo().GetMaxPlayerCount();
            }

            // default for int is 0, so an unrecognised port reports a party size of 0.
            return default;
        }
    }
}
