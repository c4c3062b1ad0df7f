/*
 * A graph node with one integer output that reports the current tier from the world-generation
 * database. Asking for any other port name yields 0 rather than a tier.
 */
using FixedPointy;

using LansaLix;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.RunNodes
{
    [Node.NodeTint("#A0A000")]
    public class GetStageTierNode : ActionNodeBase, IActionNodeInteger
    {
        [Output(ShowBackingValue.Never, ConnectionType.Multiple, TypeConstraint.Strict), SerializeField]
        private PortInteger output = new();
        
        public override string GetDescription()
        {
            return "Get the current stage tier (book index) at this point in the run.";
        }

        public int GetInteger(string portName, ActionNodeMethodParameters methodParams)
        {
            // nameof(output) ties the check to the field name, which is also the port name, so the
            // two cannot drift apart on a rename.
            if(portName != nameof(output)) return 0;
            return methodParams.worldStateRo.GetWorldGenerationDBRo().GetCurrentTier();
        }
    }
}
