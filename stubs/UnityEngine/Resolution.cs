// Stand-in for UnityEngine.Resolution (the engine is not rebuilt): a screen size.
namespace UnityEngine
{
    public partial struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }
}
