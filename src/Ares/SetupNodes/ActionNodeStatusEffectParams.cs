/*
 * A one-per-graph node that exposes the state of the status effect whose logic is running: id,
 * stack count, the turn it was added, context values tied to the proc, and the related entity and
 * instance handles. Most ports read straight from methodParams.statusEffectParams. The
 * attached-entity port is worked out from several fields and depends on preview mode. The handle
 * getters log an assertion when a handle they need is invalid, but they still return the value.
 */
using LansaLix.Ares.WorldHandle;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.SetupNodes
{
    [Node.NodeTint("#A0A000"), Node.DisallowMultipleNodes(1)]
    public sealed class ActionNodeStatusEffectParams : ActionNodeBase, IActionNodeInteger, IActionNodeStatusEffectId, IActionNodeEntityHandle, IActionNodeWorldHandle<StatusEffect>
    {
        public override string GetDescription()
        {
            return "Provides access to passed-in status effect state";
        }

        public int GetInteger(string portName, ActionNodeMethodParameters methodParams)
        {
            // Stacks, the turn index and the context integer all come from statusEffectParams. An
            // unknown name returns 0, which cannot be told apart from a real value of 0.
            return portName switch
            {
                "statusEffectStacks" => methodParams.statusEffectParams.stacks,
                "statusEffectTurnIndexAdded" => methodParams.statusEffectParams.turnIndexAdded,
                "contextInteger" => methodParams.statusEffectParams.contextInteger,
                _ => 0
            };
        }

        public string GetStatusEffectId(string portName, ActionNodeMethodParameters methodParams)
        {
            return portName switch
            {
                "statusEffectId" => methodParams.statusEffectParams.statusEffectId,
                _ => string.Empty,
            };
        }

        public EntityHandle GetEntityHandle(string portName, ActionNodeMethodParameters methodParams)
        {
            // value and requireValid are set per case. The single assert after the switch then
            // applies whichever rule the case chose.
            EntityHandle value = EntityHandle.InvalidEntity;
            bool requireValid = true;
            switch (portName)
            {
                // The source entity may legitimately be missing, for example when nothing applied
                // the effect, so no assertion is made for it.
                case "statusSourceEntityHandle":
                    value = methodParams.statusEffectParams.sourceUnitEntityHandle;
                    requireValid = false;
                    break;
                case "statusAttachedEntityHandle":
                    // With no statusEffectData the effect is taken to sit on the caster. Otherwise
                    // it sits on the target.
                    value = methodParams.statusEffectData == null ? methodParams.casterEntityHandle : methodParams.targetUnitHandle;
                    // In the three listed damage-preview modes the target is used regardless of
                    // statusEffectData. For example, an AbilityData preview with null
                    // statusEffectData returns targetUnitHandle, not the caster.
                    if (methodParams.damagePreviewType is DamagePreviewType.AbilityState or DamagePreviewType.AbilityData or DamagePreviewType.HelperData)
                    {
                        value = methodParams.targetUnitHandle;
                    }
                    // Previews may run without a real attached unit, so validity is only enforced
                    // outside preview.
                    if (methodParams.isPreview) requireValid = false;
                    break;
                case "contextTargetEntityHandle":
                    value = methodParams.statusEffectParams.contextTargetUnitEntityHandle;
                    requireValid = false;
                    break;
                default:
                    // This returns early so that an unknown port skips the validity assert, which
                    // would otherwise fire on InvalidEntity.
                    return EntityHandle.InvalidEntity;
            }
            Log.Assert(LogGroups.Gameplay, value.IsValid || !requireValid, $"Expected valid handle for port {portName}. Params: {methodParams}");
            return value;
        }

        public Handle<StatusEffect> GetHandle(string portName, ActionNodeMethodParameters methodParams)
        {
            switch (portName)
            {
                case "statusEffectInstanceHandle":
                    Handle<StatusEffect> statusEffectInstanceHandle = methodParams.statusEffectParams.instanceHandle;
                    // The instance handle must be valid during real resolution. In preview mode
                    // there may be no live status effect, so an invalid handle is accepted there.
                    Log.Assert(LogGroups.Gameplay, statusEffectInstanceHandle.IsValid || methodParams.isPreview , $"Expected valid handle for port {portName} when in non-preview mode. Params: {methodParams}");
                    return statusEffectInstanceHandle;
            }

            return Handle<StatusEffect>.Invalid;
        }

        [Output(connectionType: ConnectionType.Multiple), SerializeField] private PortStatusEffectId statusEffectId = new();
        [Output(connectionType: ConnectionType.Multiple), SerializeField] private PortInteger statusEffectStacks = new();
        [Output(connectionType: ConnectionType.Multiple), SerializeField] private PortInteger statusEffectTurnIndexAdded = new();
        [Output(connectionType: ConnectionType.Multiple), SerializeField, Tooltip("This is a handle to the actual status effect that is attached to the unit")] 
        private PortStatusEffectHandle statusEffectInstanceHandle = new();        
        [Output(connectionType: ConnectionType.Multiple), SerializeField, Tooltip("This is the entity where the status effect is applied")] 
        private PortEntityHandle statusAttachedEntityHandle = new();
        [Output(connectionType: ConnectionType.Multiple), SerializeField, Tooltip("This is the entity that applied the status effect")] 
        private PortEntityHandle statusSourceEntityHandle = new();
        [Output(connectionType: ConnectionType.Multiple), SerializeField, Tooltip("This entity is contextual to the ProcType")]
        private PortEntityHandle contextTargetEntityHandle = new();
        [Output(connectionType: ConnectionType.Multiple), SerializeField, Tooltip("This value is contextual to the ProcType")] 
        private PortInteger contextInteger = new();
    }
}
