// Stand-in for UnityEngine (the engine is not rebuilt): the base of engine objects and assets; destroying a game object, or a component, takes the components out of the engine loop, and, as in Unity, a destroyed object then tests false and equal to null.
namespace UnityEngine
{
    public partial class Object
    {
        private static int nextInstanceId;
        private readonly int instanceId = System.Threading.Interlocked.Increment(ref nextInstanceId);
        internal bool isDestroyed;

        public string name { get; set; } = string.Empty;

        public int GetInstanceID() => instanceId;

        /// <summary>
        /// As in Unity, an object reference tests true when it is set and not destroyed.
        /// </summary>
        public static implicit operator bool(Object obj) => !ReferenceEquals(obj, null) && !obj.isDestroyed;

#pragma warning disable CS0660, CS0661
        public static bool operator ==(Object x, Object y) => ReferenceEquals(x, y) || (!x && !y);

        public static bool operator !=(Object x, Object y) => !(x == y);
#pragma warning restore CS0660, CS0661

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
