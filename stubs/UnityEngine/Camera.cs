// Stand-in for UnityEngine.Camera (the engine is not rebuilt): an orthographic camera's size, kept as set.
namespace UnityEngine
{
    public sealed partial class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
    }
}
