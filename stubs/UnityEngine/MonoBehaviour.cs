// Stand-in for UnityEngine.MonoBehaviour (the engine is not rebuilt): a script component; the engine stand-in calls its Awake, Start and Update.
namespace UnityEngine
{
    public class MonoBehaviour : Object
    {
    }
}
