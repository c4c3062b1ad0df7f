// Stand-in for UnityEngine.Physics (the engine is not rebuilt): the stand-in world has no colliders, so a ray hits nothing.
namespace UnityEngine
{
    public partial struct RaycastHit
    {
        public Transform transform { get; set; }
    }

    public static partial class Physics
    {
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask) => 0;
    }
}
