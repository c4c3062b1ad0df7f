// Stand-in for UnityEngine.FullScreenMode (the engine is not rebuilt).
namespace UnityEngine
{
    public enum FullScreenMode
    {
        ExclusiveFullScreen,
        FullScreenWindow,
        MaximizedWindow,
        Windowed,
    }
}
