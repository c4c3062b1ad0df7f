// Stand-in for the simulation's BoostedXpDB (not rebuilt here): each player's pool of boosted XP and
// whether a daily challenge boosts their XP.
using System.Collections.Generic;

namespace LansaLix.Ares
{
    public sealed partial class BoostedXpDB : BoostedXpDB.IReadonly
    {
        private readonly Dictionary<EntityHandle, int> boostedXp = new Dictionary<EntityHandle, int>();
        private readonly Dictionary<EntityHandle, bool> boostXpForDailyChallenge = new Dictionary<EntityHandle, bool>();

        public void SetBoostedXp(EntityHandle unit, int amount) => boostedXp[unit] = amount;
        public int GetBoostedXp(EntityHandle unit) => boostedXp.TryGetValue(unit, out int amount) ? amount : 0;
        public void SetBoostXpForDailyChallenge(EntityHandle unit, bool isBoosting) => boostXpForDailyChallenge[unit] = isBoosting;
        public bool TryGetBoostXpForDailyChallenge(EntityHandle unit, out bool isBoosting) => boostXpForDailyChallenge.TryGetValue(unit, out isBoosting);

        public partial interface IReadonly
        {
            int GetBoostedXp(EntityHandle unit);
            bool TryGetBoostXpForDailyChallenge(EntityHandle unit, out bool isBoosting);
        }
    }
}
