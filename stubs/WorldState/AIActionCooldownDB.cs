// Stand-in for the simulation's AIActionCooldownDB (not rebuilt here): the turns left before an AI
// unit may use an action of an evaluation block again.
using System.Collections.Generic;

namespace LansaLix.Ares
{
    public sealed partial class AIActionCooldownDB : AIActionCooldownDB.IReadonly
    {
        private readonly Dictionary<(EntityHandle, int, int), int> cooldowns = new Dictionary<(EntityHandle, int, int), int>();

        public void SetCooldown(EntityHandle unit, int evaluationBlockIndex, int actionIndex, int cooldown) => cooldowns[(unit, evaluationBlockIndex, actionIndex)] = cooldown;

        public bool TryGetCooldown(EntityHandle unit, int evaluationBlockIndex, int actionIndex, out int cooldown) => cooldowns.TryGetValue((unit, evaluationBlockIndex, actionIndex), out cooldown);

        public partial interface IReadonly
        {
            bool TryGetCooldown(EntityHandle unit, int evaluationBlockIndex, int actionIndex, out int cooldown);
        }
    }
}
