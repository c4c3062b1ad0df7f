// Stand-in for UnityEngine's components (the engine is not rebuilt): a component belongs to a game
// object and reaches its transform; a MonoBehaviour is a script component whose Awake, Start and
// Update the engine stand-in calls.
namespace UnityEngine
{
    public partial class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;
    }

    public partial class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public partial class MonoBehaviour : Behaviour
    {
    }
}
