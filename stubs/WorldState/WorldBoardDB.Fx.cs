// Stand-in for the simulation's WorldBoardDB (continued): whether an entity is on the board and moving, as written.
namespace LansaLix.Ares
{
    public sealed partial class WorldBoardDB
    {
        public bool GetHasEntity(EntityHandle entity) => positions.ContainsKey(entity);

        public bool GetEntityIsMoving(EntityHandle entity) => isMoving.TryGetValue(entity, out bool moving) && moving;

        public partial interface IReadonly
        {
            bool GetHasEntity(EntityHandle entity);
            bool GetEntityIsMoving(EntityHandle entity);
        }
    }
}
