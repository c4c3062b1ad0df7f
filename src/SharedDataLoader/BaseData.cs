using System.Reflection;

namespace LansaLix.SharedDataLoader
{
    /// <summary>
    /// An authored data asset. Its Guid comes from the file it was loaded from.
    /// </summary>
    public abstract class BaseData : global::UnityEngine.ScriptableObject
    {
        public string Guid { get; internal set; } = string.Empty;

        /// <summary>
        /// The localization table named by the class's LocTable attribute, or an empty string.
        /// </summary>
        public string GetLocTableName()
        {
            return GetType().GetCustomAttribute<LocTableAttribute>(true)?.TableName ?? string.Empty;
        }
    }

    /// <summary>
    /// A list field of serialized entries, wrapped so the inspector shows it as one block.
    /// </summary>
    [System.Serializable]
    public sealed class GenericSerializedListData<T>
    {
        [global::UnityEngine.SerializeField]
        private System.Collections.Generic.List<T> entries = new System.Collections.Generic.List<T>();

        public GenericSerializedListData()
        {
        }

        public GenericSerializedListData(System.Collections.Generic.List<T> setEntries)
        {
            entries = setEntries;
        }

        public System.Collections.Generic.IReadOnlyList<T> Entries => entries;
        public int Count => entries.Count;
        public T this[int index] => entries[index];
    }
}
