// Stand-in for the simulation's navigation (continued; not rebuilt here): the navmeshes the server
// is told to load for the stage's chunks, and which are enabled. There are no navmeshes to path on.
using System.Collections.Generic;
using FixedPointy;

namespace LansaLix.Ares
{
    public sealed partial class WorldStateNavigation
    {
        private readonly Dictionary<EntityHandle, (string navMeshGuid, FixVec3 position, bool enabled)> navMeshInstances = new Dictionary<EntityHandle, (string, FixVec3, bool)>();

        public static WorldStateNavigation CreateServerInstance() => new WorldStateNavigation();

        public void OnServerGeneratingWorld() => navMeshInstances.Clear();

        public void OnServerShutdown() => navMeshInstances.Clear();

        public void LoadNavMeshAsset(string navMeshGuid, EntityHandle entity, FixVec3 position, bool enabled) => navMeshInstances[entity] = (navMeshGuid, position, enabled);

        public void EnableNavMeshInstance(EntityHandle entity, bool enabled)
        {
            if (navMeshInstances.TryGetValue(entity, out var instance))
                navMeshInstances[entity] = (instance.navMeshGuid, instance.position, enabled);
        }
    }
}
