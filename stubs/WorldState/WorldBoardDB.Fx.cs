// Stand-in for the simulation's WorldBoardDB (continued): whether an entity is on the board and moving, and where it faces, as written.
using FixedPointy;

namespace LansaLix.Ares
{
    public sealed partial class WorldBoardDB
    {
        public bool GetHasEntity(EntityHandle entity) => positions.ContainsKey(entity);

        public bool GetEntityIsMoving(EntityHandle entity) => isMoving.TryGetValue(entity, out bool moving) && moving;

        public Fix GetEntityRotation(EntityHandle entity) => rotations.TryGetValue(entity, out Fix rotation) ? rotation : Fix.Zero;

        public partial interface IReadonly
        {
            bool GetHasEntity(EntityHandle entity);
            bool GetEntityIsMoving(EntityHandle entity);
            Fix GetEntityRotation(EntityHandle entity);
        }
    }
}
