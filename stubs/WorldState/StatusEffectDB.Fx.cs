// Stand-in for the simulation's StatusEffectDB (continued): which units hold status effects, as written.
using System.Collections.Generic;

namespace LansaLix.Ares
{
    public sealed partial class StatusEffectDB
    {
        public bool GetHasEntity(EntityHandle unit)
        {
            foreach (var key in stacks.Keys)
            {
                if (key.Item1 == unit)
                {
                    return true;
                }
            }
            return false;
        }

        public IEnumerable<EntityHandle> GetEntityHandles()
        {
            var units = new List<EntityHandle>();
            foreach (var key in stacks.Keys)
            {
                if (!units.Contains(key.Item1))
                {
                    units.Add(key.Item1);
                }
            }
            return units;
        }

        public partial interface IReadonly
        {
            bool GetHasEntity(EntityHandle unit);
            IEnumerable<EntityHandle> GetEntityHandles();
        }
    }
}
