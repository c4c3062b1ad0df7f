// Stand-in for UnityEngine's physics (the engine is not rebuilt): there is no physics world, so a ray hits nothing; a rigidbody keeps its position and velocity as set.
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

    public partial class Rigidbody : Component
    {
        public Vector3 position { get; set; }
        public Vector3 velocity { get; set; }
    }
}
