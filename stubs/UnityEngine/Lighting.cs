// Stand-in for UnityEngine's baked lighting (the engine is not rebuilt): lights, renderers' lightmap slots and the scene's lightmap list, kept as set.
namespace UnityEngine
{
    public sealed partial class Light : Behaviour
    {
    }

    public partial class Renderer : Component
    {
        public int lightmapIndex { get; set; } = -1;
        public Vector4 lightmapScaleOffset { get; set; }
    }

    public enum LightmapsMode
    {
        NonDirectional,
        CombinedDirectional,
    }

    public sealed partial class LightmapData
    {
        public Texture2D lightmapColor { get; set; }
        public Texture2D lightmapDir { get; set; }
        public Texture2D shadowMask { get; set; }
    }

    public static partial class LightmapSettings
    {
        public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
        public static LightmapsMode lightmapsMode { get; set; }
    }
}
