namespace LansaLix
{
    public static class UnityObjectExtensions
    {
        /// <summary>
        /// True for null and for an engine object that is gone.
        /// </summary>
        public static bool IsNullOrDestroyed(this object obj)
        {
            return obj == null || (obj is UnityEngine.Object unityObject && !unityObject);
        }
    }
}
