/*
 * Tells whether a unit's stat currently holds the world's current action count, which this node
 * treats as the current opportunity id. The unit and the stat key come from input ports. The stat
 * value and the action count are both read from the unit combat database and compared.
 */
using LansaLix.Ares.WorldHandle;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.UnitStatNodes
{
    [NodeTint("#A000A0")]
    [NodeWidth(250)]
    public sealed class IsCurrentOpportunityIdNode : ActionNodeBase, IActionNodeBool
    {
        [SerializeField] [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override)] private PortEntityHandle unitEntityHandle = new PortEntityHandle();
        [SerializeField] [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override)] private PortStatData statData = new PortStatData();
         
        /// <summary>
        /// This is the node's only output; GetBool answers only for this port name.
        /// </summary>
        [SerializeField] [Output(backingValue = ShowBackingValue.Never)] private PortBool isTrue = new PortBool();

        public override string GetDescription()
        {
            return "Returns true if the stat value is set to the current opportunity ID. This can let you know if a player has been attacked already on this opportunity.  For example, when the Ground Gunk attacks a player, it damages the player and sets the player GroundGunkLastAttackOpportunityId stat to the current opportunity ID, but only if GroundGunkLastAttackOpportunityId isn't already set to the current ID.  This way, overlapping Ground Gunks only attack a player once.";
        }
        

        public bool GetBool(string portName, ActionNodeMethodParameters methodParams)
        {
            // Any other port name reads as false.
            if (portName != nameof(isTrue))
            {
                return false;
            }

            EntityHandle unitEntityHandle = GetPortEntityHandle(nameof(this.unitEntityHandle), methodParams);
            string statDataKey = GetPortStatData(nameof(statData), methodParams);

            // This holds whatever action count was stored in the stat earlier, for comparison with
            // the count now.
            int checkOpportunityId = methodParams.worldStateRo.GetUnitCombatDBRo().GetFunctionalStat(unitEntityHandle, statDataKey);
            int actionNumber = methodParams.worldStateRo.GetUnitCombatDBRo().GetActionCount();
            // Requiring a positive count stops a stat that still holds 0 from matching before any
            // action: a count of 0 with a stat of 0 gives false, 7 and 7 give true, and a count of
            // 8 with a stat of 7 gives false.
            bool isMatch = (actionNumber > 0) && ( checkOpportunityId == actionNumber );
            return isMatch;
        }
    }
}
