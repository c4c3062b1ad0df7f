// Stand-in for the simulation's WorldBoardDB (not rebuilt here): where each entity stands, where it
// faces and its collision, kept as the project's code writes them.
using System.Collections.Generic;
using FixedPointy;

namespace LansaLix.Ares
{
    /// <summary>
    /// Stand-in for the simulation's collision filter flags.
    /// </summary>
    [System.Flags]
    public enum CollisionFilterFlags
    {
        None = 0,
        InCombat = 1,
        Disabled = 2,
    }

    public sealed partial class WorldBoardDB : WorldBoardDB.IReadonly
    {
        private readonly Dictionary<EntityHandle, FixVec2> positions = new Dictionary<EntityHandle, FixVec2>();
        private readonly Dictionary<EntityHandle, Fix> rotations = new Dictionary<EntityHandle, Fix>();
        private readonly Dictionary<EntityHandle, CollisionFilterFlags> collisionFilterFlags = new Dictionary<EntityHandle, CollisionFilterFlags>();
        private readonly Dictionary<EntityHandle, CollisionData> collisions = new Dictionary<EntityHandle, CollisionData>();
        private readonly Dictionary<EntityHandle, bool> isMoving = new Dictionary<EntityHandle, bool>();
        private readonly Dictionary<EntityHandle, (bool, FixVec2)> goals = new Dictionary<EntityHandle, (bool, FixVec2)>();

        public void SetEntityPosition(EntityHandle entity, FixVec2 position) => positions[entity] = position;
        public FixVec2 GetEntityPosition(EntityHandle entity) => positions.TryGetValue(entity, out FixVec2 position) ? position : FixVec2.Zero;
        public void SetEntityRotation(EntityHandle entity, Fix rotation) => rotations[entity] = rotation;
        public void SetEntityCollision(EntityHandle entity, CollisionData collision) => collisions[entity] = collision;
        public void SetEntityIsMoving(EntityHandle entity, bool moving) => isMoving[entity] = moving;

        public void SetEntityGoalPosition(EntityHandle entity, bool hasGoal, FixVec2 goal) => goals[entity] = (hasGoal, goal);

        public void SetEntityCollisionFilterFlag(EntityHandle entity, CollisionFilterFlags flag, bool set)
        {
            collisionFilterFlags.TryGetValue(entity, out CollisionFilterFlags flags);
            collisionFilterFlags[entity] = set ? flags | flag : flags & ~flag;
        }

        public void Remove(EntityHandle entity)
        {
            positions.Remove(entity);
            rotations.Remove(entity);
            collisionFilterFlags.Remove(entity);
            collisions.Remove(entity);
            isMoving.Remove(entity);
            goals.Remove(entity);
        }

        public partial interface IReadonly
        {
            FixVec2 GetEntityPosition(EntityHandle entity);
        }
    }
}
