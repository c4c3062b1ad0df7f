namespace LansaLix
{
    /// <summary>
    /// Marks what may be a Unity object behind an interface, where a plain null test would miss
    /// an object the engine has destroyed.
    /// </summary>
    public interface IHasUnityObjectNullCheck
    {
    }

    public static class HasUnityObjectNullCheckExtensions
    {
        /// <summary>
        /// A Unity object is tested through its own null test, which a destroyed object fails.
        /// </summary>
        public static bool IsNullOrDestroyed(this IHasUnityObjectNullCheck value)
        {
            return value == null || (value is UnityEngine.Object unityObject && !unityObject);
        }
    }
}
