/*
 * Reports on port "value" whether the unit carries the status effect that the global game data
 * lists as marking units spawned from an ability. It resolves that effect's data through the asset
 * library. It then scans the unit's status effects in the read-only world state for one with the
 * same id and at least one stack.
 */
using LansaLix.Ares.WorldHandle;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.UnitNodes
{
    [XNode.Node.NodeTint("#A000A0")]
    public sealed class GetUnitWasSpawnedByAbilityNode : ActionNodeBase, IActionNodeBool
    {
        public override string GetDescription()
        {
            return $"Returns True if the unit was spawned by an ability.";
        }

        public bool GetBool(string portName, ActionNodeMethodParameters methodParams)
        {
            if (portName != "value")
            {
                return false;
            }
            var globalGameData = methodParams.assetLibrary.GetOrLoadGlobalGameData();
            EntityHandle unitHandle = GetPortEntityHandle("unitEntityHandle", methodParams);
            // If the known status effect data id cannot be found in the asset library, the node
            // answers false for every unit.
            if (!methodParams.assetLibrary.TryGetData<StatusEffectData>(globalGameData.GetKnownStatusEffectsData().UnitWasSpawnedFromAbilityStatusEffectDataId, out var statusEffectData))
            {
                return false;
            }
            var statusEffectsOnUnit = methodParams.worldStateRo.GetStatusEffectDBRo().GetStatusEffects(unitHandle);
            foreach (StatusEffectState.IReadOnly statusEffect in statusEffectsOnUnit)
            {
                // A matching Guid alone is not enough: an entry with zero stacks is ignored.
                if (statusEffect.StatusDataId == statusEffectData.Guid && statusEffect.Stacks > 0)
                {
                    return true;
                }
            }
            return false;
        }

        [SerializeField, Input(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Override)] private PortEntityHandle unitEntityHandle = new();
        [SerializeField, Output(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Multiple)] private PortBool value = new();
    }
}
