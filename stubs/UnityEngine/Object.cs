// Stand-in for UnityEngine (the engine is not rebuilt): the base of engine objects and assets; destroying a game object, or a component, takes the components out of the engine loop.
namespace UnityEngine
{
    public partial class Object
    {
        private static int nextInstanceId;
        private readonly int instanceId = System.Threading.Interlocked.Increment(ref nextInstanceId);

        public string name { get; set; } = string.Empty;

        public int GetInstanceID() => instanceId;

        /// <summary>
        /// As in Unity, an object reference tests true when it is set.
        /// </summary>
        public static implicit operator bool(Object obj) => !ReferenceEquals(obj, null);

        public override string ToString() => name;

        public static void Destroy(Object obj)
        {
            (obj as GameObject)?.DestroyHierarchy();
            (obj as Component)?.gameObject?.RemoveComponent((Component)obj);
        }
    }

    public partial class ScriptableObject : Object
    {
    }
}
