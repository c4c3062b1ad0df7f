/*
 * Boolean graph node that reports whether a unit carries the status effect that global game data
 * names as marking units spawned from an ability. It finds that effect's data through the asset
 * library, then scans the unit's status effects in the read-only world state for it.
 */
using UnityEngine;
using XNode;

namespace LansaLix.Ares.SharedSOs.UnitNodes
{
    [Node.CreateNodeMenu("UnitNodes", "Get Unit Was Spawned By Ability Node", tint = "#A000A0", about = "Returns true if the unit was spawned by an ability")]
    [Node.NodeTint("#A000A0")]
    public sealed class GetUnitWasSpawnedByAbilityNode : ActionNodeBase, IActionNodeBool
    {
        public override string GetDescription() { return "Returns True if the unit was spawned by an ability."; }
		
        [SerializeField, Node.Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Multiple, Node.TypeConstraint.Strict, connectionType = Node.ConnectionType.Override), UseInPersistence(typeof(PortEntityHandle))]
        private PortEntityHandle unitEntityHandle = new();
		
        [SerializeField, Node.Output(Node.ShowBackingValue.Never, Node.ConnectionType.Multiple, Node.TypeConstraint.Strict, connectionType = Node.ConnectionType.Multiple)]
        private PortBool value = new();
		
        public bool GetBool(string portName, ActionNodeMethodParameters methodParams)
        {
            if (portName != "value")
            {
                return false;
            }
            
            // Global game data is loaded if needed. Its known status effects list supplies the id
            // of the spawned-from-ability effect.
            var globalGameData = methodParams.assetLibrary.GetOrLoadGlobalGameData();
            var statusEffectDB = methodParams.worldStateRo.GetStatusEffectDBRo();
            var entityHandle = GetPortEntityHandle("unitEntityHandle", methodParams);

            // If the asset library has no StatusEffectData for that id, the node answers false
            // instead of scanning.
            if (!methodParams.assetLibrary.TryGetData(globalGameData.GetKnownStatusEffectsData().UnitWasSpawnedFromAbilityStatusEffectDataId, out StatusEffectData unitWasSpawnedStatusEffectData))
            {
                return false;
            }
            
            foreach (var statusEffectState in statusEffectDB.GetStatusEffects(entityHandle))
            {
                // A matching status entry counts only with at least one stack. An entry with zero
                // stacks is ignored, and the scan continues.
                if (statusEffectState.StatusDataId == unitWasSpawnedStatusEffectData.Guid && statusEffectState.Stacks > 0)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
