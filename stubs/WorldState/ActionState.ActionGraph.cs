// Stand-in for the simulation engine's state of a running action (not rebuilt here): who casts it, at
// what, and for which ability or status effect.
using FixedPointy;

namespace LansaLix.Ares
{
    public sealed partial class ActionState : ActionState.IReadonly
    {
        private readonly EntityHandle casterEntHandle;
        private readonly EntityHandle targetEntHandle;
        private readonly FixVec2 targetPosition;
        private readonly AbilityData abilityData;
        private readonly StatusEffectData statusEffectData;

        public ActionState(EntityHandle casterEntHandle, EntityHandle targetEntHandle, FixVec2 targetPosition, AbilityData abilityData, StatusEffectData statusEffectData)
        {
            this.casterEntHandle = casterEntHandle;
            this.targetEntHandle = targetEntHandle;
            this.targetPosition = targetPosition;
            this.abilityData = abilityData;
            this.statusEffectData = statusEffectData;
        }

        public EntityHandle GetCasterEntHandle() => casterEntHandle;
        public EntityHandle GetTargetEntHandle() => targetEntHandle;
        public FixVec2 GetTargetPosition() => targetPosition;
        public AbilityData GetAbilityData() => abilityData;
        public StatusEffectData GetStatusEffectData() => statusEffectData;

        public partial interface IReadonly
        {
            EntityHandle GetCasterEntHandle();
            EntityHandle GetTargetEntHandle();
            FixVec2 GetTargetPosition();
            AbilityData GetAbilityData();
            StatusEffectData GetStatusEffectData();
        }
    }
}
