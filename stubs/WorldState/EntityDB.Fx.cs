// Stand-in for the simulation's EntityDB (continued): the kind of each entity, as added.
using System.Collections.Generic;

namespace LansaLix.Ares
{
    public sealed partial class EntityDB
    {
        private readonly Dictionary<EntityHandle, EntityType> entityTypes = new Dictionary<EntityHandle, EntityType>();

        public EntityHandle AddEntity(EntityType entityType)
        {
            EntityHandle entity = AddEntity();
            entityTypes[entity] = entityType;
            return entity;
        }

        /// <summary>
        /// None for an entity added without a kind.
        /// </summary>
        public EntityType GetEntityType(EntityHandle entity) => entityTypes.TryGetValue(entity, out EntityType entityType) ? entityType : EntityType.None;

        public partial interface IReadonly
        {
            EntityType GetEntityType(EntityHandle entity);
        }
    }
}
