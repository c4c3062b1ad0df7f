using FixedPointy;
using LansaLix.Ares.WorldHandle;
using LansaLix.SharedDataLoader;

namespace LansaLix.Ares
{
    /// <summary>
    /// Which kind of damage preview a graph is run for, if any.
    /// </summary>
    public enum DamagePreviewType
    {
        None = 0,
        AbilityState,
        AbilityData,
        HelperData,
        StageMutator,
    }

    /// <summary>
    /// What an action graph's nodes read while the graph runs: the action and its state, the world,
    /// and the context the run was started with.
    /// </summary>
    public sealed class ActionNodeMethodParameters
    {
        /// <summary>
        /// The state of a status effect whose graph is running.
        /// </summary>
        public struct StatusEffectParams
        {
            public string statusEffectId;
            public Handle<StatusEffect> instanceHandle;
            public int stacks;
            public int turnIndexAdded;
            public EntityHandle sourceUnitEntityHandle;
            public EntityHandle contextTargetUnitEntityHandle;
            public int contextInteger;
        }

        public readonly ActionState.IReadonly actionState;
        public readonly ActionData actionData;
        public readonly WorldEngine worldEngine;
        /// <summary>
        /// Null where the graph may only read the world.
        /// </summary>
        public readonly WorldState worldState;
        public readonly WorldState.IReadonly worldStateRo;
        public readonly AssetLibrary assetLibrary;

        public EntityHandle casterEntityHandle;
        public EntityHandle targetUnitHandle;
        public FixVec2 targetPosition;
        public AbilityData abilityData;
        public StatusEffectData statusEffectData;

        public bool isPreview;
        public DamagePreviewType damagePreviewType;
        public AbilityData triggeredByAbilityData;
        public EntityHandle abilityInUseHandle;
        public EntityHandle parentAbilityInUseHandle;
        public ILootable lootableData;
        public FixVec2 casterPositionPrevious;
        public FixVec2 casterPositionNew;
        public StatusEffectParams statusEffectParams;
        public Handle<Inventory> equipmentHandle;
        public PlayerRecordUpdateParams playerRecordUpdateParams;

        /// <summary>
        /// The caster, the target, the target position, the ability and the status effect are
        /// those of the action state.
        /// </summary>
        public ActionNodeMethodParameters(ActionState.IReadonly actionState, ActionData actionData, WorldEngine worldEngine,
            WorldState worldState, WorldState.IReadonly worldStateRo, AssetLibrary assetLibrary)
        {
            this.actionState = actionState;
            this.actionData = actionData;
            this.worldEngine = worldEngine;
            this.worldState = worldState;
            this.worldStateRo = worldStateRo;
            this.assetLibrary = assetLibrary;

            casterEntityHandle = actionState.GetCasterEntHandle();
            targetUnitHandle = actionState.GetTargetEntHandle();
            targetPosition = actionState.GetTargetPosition();
            abilityData = actionState.GetAbilityData();
            statusEffectData = actionState.GetStatusEffectData();
        }
    }
}
