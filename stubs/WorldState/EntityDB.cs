// Stand-in for the simulation's EntityDB (not rebuilt here): the entities of the world, each named
// by a handle made when it is added.
using System.Collections.Generic;

namespace LansaLix.Ares
{
    public sealed partial class EntityDB : EntityDB.IReadonly
    {
        private readonly List<EntityHandle> entities = new List<EntityHandle>();
        private int lastId;

        public EntityHandle AddEntity()
        {
            var entity = new EntityHandle(++lastId);
            entities.Add(entity);
            return entity;
        }

        public void RemoveEntity(EntityHandle entity) => entities.Remove(entity);

        public bool GetHasEntity(EntityHandle entity) => entities.Contains(entity);

        public partial interface IReadonly
        {
            bool GetHasEntity(EntityHandle entity);
        }
    }
}
