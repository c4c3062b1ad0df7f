// Stand-in for UnityEngine.Vector3 (the engine is not rebuilt): the downward unit vector.
namespace UnityEngine
{
    public partial struct Vector3
    {
        public static Vector3 down => new Vector3(0, -1, 0);

        public Vector3(float x, float y) : this(x, y, 0)
        {
        }
    }
}
