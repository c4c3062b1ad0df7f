// Stand-in for the simulation's navigation (continued), as the effects query it: there is no navmesh loaded here, so no point lies on one and no ray finds one.
using FixedPointy;

namespace LansaLix.Ares
{
    public struct RaycastResult
    {
        public FixVec2 Position;
    }

    public sealed partial class WorldStateNavigation
    {
        public bool TryGetNavMeshInstanceWithPointInBounds(FixVec2 point, out EntityHandle navMeshEntityHandle)
        {
            navMeshEntityHandle = EntityHandle.InvalidEntity;
            return false;
        }

        public bool GetClosestPointOnNavMesh(EntityHandle navMeshEntityHandle, FixVec2 point, Fix maxDistance, out FixVec2 closestPoint)
        {
            closestPoint = point;
            return false;
        }

        public bool Raycast(EntityHandle navMeshEntityHandle, FixVec2 start, FixVec2 end, ref RaycastResult result) => false;

        public partial interface IReadonly
        {
            bool TryGetNavMeshInstanceWithPointInBounds(FixVec2 point, out EntityHandle navMeshEntityHandle);
            bool GetClosestPointOnNavMesh(EntityHandle navMeshEntityHandle, FixVec2 point, Fix maxDistance, out FixVec2 closestPoint);
            bool Raycast(EntityHandle navMeshEntityHandle, FixVec2 start, FixVec2 end, ref RaycastResult result);
        }
    }
}
