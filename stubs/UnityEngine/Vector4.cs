// Stand-in for UnityEngine.Vector4 (the engine is not rebuilt): four floats.
namespace UnityEngine
{
    [System.Serializable]
    public partial struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;
    }
}
