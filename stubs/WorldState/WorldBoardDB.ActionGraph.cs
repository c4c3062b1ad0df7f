// Stand-in for the simulation engine's world board database (not rebuilt here): the reads of the
// action-graph nodes. Nothing here places entities, so every entity reads as at the origin.
using FixedPointy;

namespace LansaLix.Ares
{
    public sealed partial class WorldBoardDB : WorldBoardDB.IReadonly
    {
        public FixVec2 GetEntityPosition(EntityHandle entity) => FixVec2.Zero;

        public partial interface IReadonly
        {
            FixVec2 GetEntityPosition(EntityHandle entity);
        }
    }
}
