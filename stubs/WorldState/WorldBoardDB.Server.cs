// Stand-in for the simulation's WorldBoardDB (continued; not rebuilt here): the entities a player's
// unit collides with on its own, for interactables in a per-player state.
using System.Collections.Generic;

namespace LansaLix.Ares
{
    public sealed partial class WorldBoardDB
    {
        private readonly HashSet<(EntityHandle, EntityHandle)> collisionsAllowedForUnit = new HashSet<(EntityHandle, EntityHandle)>();

        public void AddEntityCollisionAllowedForUnit(EntityHandle entity, EntityHandle unit) => collisionsAllowedForUnit.Add((entity, unit));
    }
}
