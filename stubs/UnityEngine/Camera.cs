// Stand-in for UnityEngine.Camera (the engine is not rebuilt): an orthographic camera's size, kept as set; fields, so a prefab sets them.
namespace UnityEngine
{
    public sealed partial class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
    }
}
