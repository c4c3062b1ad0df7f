// Stand-in for UnityEngine's components (the engine is not rebuilt): a component belongs to a game
// object and reaches its transform; a MonoBehaviour is a script component whose Awake, OnEnable,
// Start, Update, OnDisable and OnDestroy the engine stand-in calls.
namespace UnityEngine
{
    public partial class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;
    }

    public partial class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                bool changed = isEnabled != value;
                isEnabled = value;
                if (changed && this is MonoBehaviour behaviour && gameObject != null && gameObject.activeInHierarchy)
                    EngineLoop.EnabledChanged(behaviour, value);
            }
        }
    }

    public partial class MonoBehaviour : Behaviour
    {
    }
}
