// Stand-in for UnityEngine.Resolution (the engine is not rebuilt): a screen size.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }
}
