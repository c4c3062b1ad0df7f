/*
 * Reports whether a unit's stat, chosen on an input port, equals the combat database's action
 * count, which the node treats as the current opportunity id. An action count of zero or less
 * always yields false, so a stat still at 0 never matches before any action has been counted.
 */
using LansaLix.SharedDataLoader.UnityEngine;
using LansaLix.SharedDataLoader.XNode;

namespace LansaLix.Ares.SharedSOs.UnitStatNodes
{
    [Node.NodeWidth(250)]
    [Node.NodeTint("#A000A0")]
    public sealed class IsCurrentOpportunityIdNode : ActionNodeBase, IActionNodeBool
    {
        [SerializeField, Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Override)]
        PortEntityHandle unitEntityHandle = new PortEntityHandle();
        [SerializeField, Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Override)]
        PortStatData statData = new PortStatData();
        
        [SerializeField, Output(Node.ShowBackingValue.Never, Node.ConnectionType.Multiple)]
        PortBool isTrue = new PortBool();

        public override string GetDescription()
        {
            return "Returns true if the stat value is set to the current opportunity ID. This can let you know if a player has been attacked already on this opportunity.  For example, when the Ground Gunk attacks a player, it damages the player and sets the player GroundGunkLastAttackOpportunityId stat to the current opportunity ID, but only if GroundGunkLastAttackOpportunityId isn't already set to the current ID.  This way, overlapping Ground Gunks only attack a player once.";
        }

        public bool GetBool(string portName, ActionNodeMethodParameters methodParams)
        {
            // Other port names give false.
            if (portName != nameof(isTrue))
            {
                return false;
            }
            
            EntityHandle unitEntityHandle = GetPortEntityHandle(nameof(unitEntityHandle), methodParams);
            string statData = GetPortStatData(nameof(statData), methodParams);
            
            int unitOpportunityId = methodParams.worldStateRo.GetUnitCombatDBRo().GetFunctionalStat(unitEntityHandle, statData);
            // This action count is the current opportunity id that the stat is compared against.
            int currentOpportunityId = methodParams.worldStateRo.GetUnitCombatDBRo().GetActionCount();
            // Example: action count 7 with stat 7 gives true, and stat 6 gives false. Action count
            // 0 gives false even when the stat is also 0.
            return currentOpportunityId > 0 && unitOpportunityId == currentOpportunityId;
        }
    }
}
