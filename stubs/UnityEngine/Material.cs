// Stand-in for UnityEngine's render assets (the engine is not rebuilt): materials and meshes, plain assets.
namespace UnityEngine
{
    public partial class Material : Object
    {
    }

    public partial class Mesh : Object
    {
    }
}
