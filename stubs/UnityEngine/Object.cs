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

        public static bool operator ==(Object x, Object y) => ReferenceEquals(x, y) || (!x && !y);

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other) => base.Equals(other);

        public override int GetHashCode() => base.GetHashCode();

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
