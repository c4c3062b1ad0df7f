// Stand-in for the simulation's UnitResourceDB (not rebuilt here): each unit's mana and other
// resources, kept as the project's code writes them.
using System.Collections.Generic;

namespace LansaLix.Ares
{
    public sealed partial class UnitResourceDB : UnitResourceDB.IReadonly
    {
        private readonly Dictionary<(EntityHandle, ResourceType), int> resources = new Dictionary<(EntityHandle, ResourceType), int>();
        private readonly Dictionary<EntityHandle, (int mana, int maxMana)> mana = new Dictionary<EntityHandle, (int, int)>();

        public void SetResource(EntityHandle unit, ResourceType resourceType, int value) => resources[(unit, resourceType)] = value;

        public void SetMana(EntityHandle unit, int value) => mana[unit] = (value, GetMaxMana(unit));
        public void SetMaxMana(EntityHandle unit, int value) => mana[unit] = (GetMana(unit), value);
        public int GetMana(EntityHandle unit) => mana.TryGetValue(unit, out var value) ? value.mana : 0;
        public int GetMaxMana(EntityHandle unit) => mana.TryGetValue(unit, out var value) ? value.maxMana : 0;

        public partial interface IReadonly
        {
            int GetMana(EntityHandle unit);
            int GetMaxMana(EntityHandle unit);
        }
    }
}
