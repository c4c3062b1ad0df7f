// Stand-in for the simulation's InventoryDB (continued; not rebuilt here): what the save and load
// helpers keep on a player unit's inventory: stack counts, cosmetics, trinkets, tints, face decals
// and the appearance kept from before a reset, as the project's code writes them.
using System.Collections.Generic;
using LansaLix.Ares.Networking;
using LansaLix.Ares.WorldHandle;

namespace LansaLix.Ares
{
    /// <summary>
    /// Stand-in for the simulation's state of one unlocked trinket: the classes it is equipped on.
    /// </summary>
    public sealed class TrinketState : TrinketState.IReadonly
    {
        public interface IReadonly
        {
            string GetTrinketGuid();
            List<string> GetEquippedClassGuids();
            string[] GetEquippedClassGuidsArray();
        }

        private readonly string trinketGuid;
        private readonly List<string> equippedClassGuids = new List<string>();

        public TrinketState(string setTrinketGuid)
        {
            trinketGuid = setTrinketGuid;
        }

        public string GetTrinketGuid() => trinketGuid;
        public List<string> GetEquippedClassGuids() => equippedClassGuids;
        public string[] GetEquippedClassGuidsArray() => equippedClassGuids.ToArray();
    }

    public sealed partial class InventoryDB
    {
        private sealed class UnitLook
        {
            public FixColor3? bodyTint;
            public List<FixColor3> hairTints;
            public List<CharacterFaceDecalPlacement> faceDecals;
            public ResetCharacterAppearanceWrapper resetCharacterAppearance;
            public readonly List<CosmeticState> cosmetics = new List<CosmeticState>();
            public readonly List<TrinketState.IReadonly> unlockedTrinkets = new List<TrinketState.IReadonly>();
            public readonly List<string> favoriteTrinketDataIds = new List<string>();
            public List<TrinketState.IReadonly> trinketsForDailyChallengeRestoration;
        }

        private readonly Dictionary<EntityHandle, UnitLook> looks = new Dictionary<EntityHandle, UnitLook>();

        private UnitLook Look(EntityHandle unit)
        {
            if (!looks.TryGetValue(unit, out UnitLook look))
                looks.Add(unit, look = new UnitLook());
            return look;
        }

        private UnitLook ReadLook(EntityHandle unit) => looks.TryGetValue(unit, out UnitLook look) ? look : new UnitLook();

        public bool GetHasEntity(EntityHandle unit) => inventories.ContainsKey(unit) || currencies.ContainsKey(unit) || looks.ContainsKey(unit);

        public int GetStackCount(EntityHandle unit, Handle<Inventory> inventoryHandle) => Find(unit, inventoryHandle)?.GetStackCount() ?? 0;

        public void RemoveInventoryState(EntityHandle unit, Handle<Inventory> inventoryHandle) => For(inventories, unit).Remove(Find(unit, inventoryHandle));

        public void SetCharacterBodyTint(EntityHandle unit, FixColor3 bodyTint) => Look(unit).bodyTint = bodyTint;

        public bool TryGetCharacterBodyTint(EntityHandle unit, out FixColor3 bodyTint)
        {
            FixColor3? tint = ReadLook(unit).bodyTint;
            bodyTint = tint ?? default;
            return tint.HasValue;
        }

        public void SetCharacterHairTints(EntityHandle unit, IEnumerable<FixColor3> hairTints) => Look(unit).hairTints = new List<FixColor3>(hairTints);

        public bool TryGetCharacterHairTints(EntityHandle unit, out IReadOnlyList<FixColor3> hairTints)
        {
            hairTints = ReadLook(unit).hairTints;
            return hairTints != null;
        }

        public void SetCharacterFaceDecals(EntityHandle unit, IEnumerable<CharacterFaceDecalPlacement> faceDecals) => Look(unit).faceDecals = new List<CharacterFaceDecalPlacement>(faceDecals);

        public bool TryGetCharacterFaceDecals(EntityHandle unit, out IReadOnlyList<CharacterFaceDecalPlacement> faceDecals)
        {
            faceDecals = ReadLook(unit).faceDecals;
            return faceDecals != null;
        }

        public void SetResetCharacterAppearance(EntityHandle unit, ResetCharacterAppearanceWrapper resetCharacterAppearance) => Look(unit).resetCharacterAppearance = resetCharacterAppearance;
        public ResetCharacterAppearanceWrapper GetResetCharacterAppearance(EntityHandle unit) => ReadLook(unit).resetCharacterAppearance;
        public bool HasResetCharacterAppearance(EntityHandle unit) => ReadLook(unit).resetCharacterAppearance != null;

        public void SetCosmeticsOwned(EntityHandle unit, IEnumerable<string> cosmeticGuids) => cosmeticsOwned[unit] = new List<string>(cosmeticGuids);
        public void AddCosmeticState(EntityHandle unit, CosmeticState cosmeticState) => Look(unit).cosmetics.Add(cosmeticState);
        public IEnumerable<CosmeticState> GetCosmeticStates(EntityHandle unit) => ReadLook(unit).cosmetics;

        public void SetUnlockedTrinkets(EntityHandle unit, IEnumerable<TrinketState.IReadonly> trinkets)
        {
            Look(unit).unlockedTrinkets.Clear();
            Look(unit).unlockedTrinkets.AddRange(trinkets);
        }

        public bool TryGetUnlockedTrinketStates(EntityHandle unit, out IReadOnlyList<TrinketState.IReadonly> trinkets)
        {
            trinkets = ReadLook(unit).unlockedTrinkets;
            return looks.ContainsKey(unit);
        }

        public void SetFavoriteTrinketDataIds(EntityHandle unit, IEnumerable<string> trinketDataIds)
        {
            Look(unit).favoriteTrinketDataIds.Clear();
            Look(unit).favoriteTrinketDataIds.AddRange(trinketDataIds);
        }

        public bool TryGetFavoriteTrinketDataIds(EntityHandle unit, out IReadOnlyList<string> trinketDataIds)
        {
            trinketDataIds = ReadLook(unit).favoriteTrinketDataIds;
            return looks.ContainsKey(unit);
        }

        /// <summary>
        /// The trinkets to give back after a daily challenge, or none kept.
        /// </summary>
        public void SetTrinketsForDailyChallengeRestoration(EntityHandle unit, List<TrinketState.IReadonly> trinkets) => Look(unit).trinketsForDailyChallengeRestoration = trinkets;

        public bool TryGetCurrentTrinketsForDailyChallengeRestoration(EntityHandle unit, out IReadOnlyList<TrinketState.IReadonly> trinkets, bool noErrorIfMissing)
        {
            trinkets = ReadLook(unit).trinketsForDailyChallengeRestoration;
            return trinkets != null;
        }

        /// <summary>
        /// Each unit's inventory slots, currencies and cosmetics, in the order the units were added.
        /// </summary>
        public int GetVerifyHash(VerifyHash hash)
        {
            foreach (var pair in inventories)
            {
                hash.Advance(pair.Key);
                pair.Value.ForEach(state => state.GetVerifyHash(hash));
            }
            foreach (var pair in currencies)
            {
                hash.Advance(pair.Key);
                pair.Value.ForEach(state => state.GetVerifyHash(hash));
            }
            foreach (var pair in looks)
            {
                hash.Advance(pair.Key);
                pair.Value.cosmetics.ForEach(state => state.GetVerifyHash(hash));
            }
            return hash.hash;
        }

        public partial interface IReadonly
        {
            bool GetHasEntity(EntityHandle unit);
            int GetStackCount(EntityHandle unit, Handle<Inventory> inventoryHandle);
            bool TryGetCharacterBodyTint(EntityHandle unit, out FixColor3 bodyTint);
            bool TryGetCharacterHairTints(EntityHandle unit, out IReadOnlyList<FixColor3> hairTints);
            bool TryGetCharacterFaceDecals(EntityHandle unit, out IReadOnlyList<CharacterFaceDecalPlacement> faceDecals);
            ResetCharacterAppearanceWrapper GetResetCharacterAppearance(EntityHandle unit);
            bool HasResetCharacterAppearance(EntityHandle unit);
            IEnumerable<CosmeticState> GetCosmeticStates(EntityHandle unit);
            bool TryGetUnlockedTrinketStates(EntityHandle unit, out IReadOnlyList<TrinketState.IReadonly> trinkets);
            bool TryGetFavoriteTrinketDataIds(EntityHandle unit, out IReadOnlyList<string> trinketDataIds);
            bool TryGetCurrentTrinketsForDailyChallengeRestoration(EntityHandle unit, out IReadOnlyList<TrinketState.IReadonly> trinkets, bool noErrorIfMissing);
        }
    }
}
