// Stand-in for UnityEngine.DisplayInfo (the engine is not rebuilt): a display's name and size.
namespace UnityEngine
{
    public partial struct DisplayInfo
    {
        public string name;
        public int width;
        public int height;
    }
}
