// Stand-in for the simulation's CosmeticVaultDB (not rebuilt here): each player unit's cosmetic
// vault visits, as loaded from the save, and the vault reward waiting to be granted, which the
// simulation's vault sets.
using System.Collections.Generic;

namespace LansaLix.Ares
{
    /// <summary>
    /// Stand-in for the simulation's record of the vaults seen on one day.
    /// </summary>
    public sealed class CosmeticVaultHistoryEntry : CosmeticVaultHistoryEntry.IReadonly
    {
        public interface IReadonly
        {
            int GetDayOfYear();
            int GetNumVaultsSeen();
        }

        private readonly int dayOfYear;
        private readonly int numVaultsSeen;

        public CosmeticVaultHistoryEntry(int setDayOfYear, int setNumVaultsSeen)
        {
            dayOfYear = setDayOfYear;
            numVaultsSeen = setNumVaultsSeen;
        }

        public int GetDayOfYear() => dayOfYear;
        public int GetNumVaultsSeen() => numVaultsSeen;
    }

    public sealed partial class CosmeticVaultDB : CosmeticVaultDB.IReadonly
    {
        private sealed class UnitVault
        {
            public int dayLastVaultSeen;
            public int guardiansFoughtSinceLastVaultSeen;
            public readonly List<CosmeticVaultHistoryEntry.IReadonly> history = new List<CosmeticVaultHistoryEntry.IReadonly>();
            public string pendingRewardGuid;
        }

        private readonly Dictionary<EntityHandle, UnitVault> units = new Dictionary<EntityHandle, UnitVault>();

        private UnitVault For(EntityHandle unit)
        {
            if (!units.TryGetValue(unit, out UnitVault vault))
                units.Add(unit, vault = new UnitVault());
            return vault;
        }

        private UnitVault Read(EntityHandle unit) => units.TryGetValue(unit, out UnitVault vault) ? vault : new UnitVault();

        public void RegisterEntity(EntityHandle unit) => For(unit);
        public bool GetHasEntity(EntityHandle unit) => units.ContainsKey(unit);

        public void SetVault(EntityHandle unit, int dayLastVaultSeen, int guardiansFoughtSinceLastVaultSeen, IEnumerable<CosmeticVaultHistoryEntry.IReadonly> history)
        {
            UnitVault vault = For(unit);
            vault.dayLastVaultSeen = dayLastVaultSeen;
            vault.guardiansFoughtSinceLastVaultSeen = guardiansFoughtSinceLastVaultSeen;
            vault.history.Clear();
            vault.history.AddRange(history);
        }

        public int GetDayLastVaultSeen(EntityHandle unit) => Read(unit).dayLastVaultSeen;
        public int GetGuardiansFoughtSinceLastVaultSeen(EntityHandle unit) => Read(unit).guardiansFoughtSinceLastVaultSeen;
        public IReadOnlyList<CosmeticVaultHistoryEntry.IReadonly> GetVaultHistory(EntityHandle unit) => Read(unit).history;

        public bool TryGetPendingRewardGuid(EntityHandle unit, out string cosmeticRewardGuid)
        {
            cosmeticRewardGuid = Read(unit).pendingRewardGuid;
            return !string.IsNullOrEmpty(cosmeticRewardGuid);
        }

        public void ClearPendingReward(EntityHandle unit) => For(unit).pendingRewardGuid = null;

        public partial interface IReadonly
        {
            bool GetHasEntity(EntityHandle unit);
            int GetDayLastVaultSeen(EntityHandle unit);
            int GetGuardiansFoughtSinceLastVaultSeen(EntityHandle unit);
            IReadOnlyList<CosmeticVaultHistoryEntry.IReadonly> GetVaultHistory(EntityHandle unit);
            bool TryGetPendingRewardGuid(EntityHandle unit, out string cosmeticRewardGuid);
        }
    }
}
