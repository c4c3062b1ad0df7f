// Stand-in for UnityEngine.CanvasRenderer (the engine is not rebuilt): the mesh and material a UI element draws, kept as set.
namespace UnityEngine
{
    public sealed partial class CanvasRenderer : Component
    {
        public Mesh mesh { get; private set; }
        public Material material { get; private set; }

        public void SetMesh(Mesh setMesh) => mesh = setMesh;

        public void SetMaterial(Material setMaterial, Texture texture) => material = setMaterial;

        public void Clear()
        {
            mesh = null;
            material = null;
        }
    }
}
