/*
 * Declares attribute classes under Unity's names, each limited by AttributeUsage to fields or to
 * classes, plus a ScriptableObject subclass of Unity's own. Of the constructors, only
 * FormerlySerializedAs keeps its argument; Header, Tooltip, Space and Range take theirs and store
 * nothing.
 */
using System;

// The names of Unity's serialization attributes, assets and asset references, for the data files
// that are shared with the server and are read by the AssetLibrary instead of by Unity.
namespace LansaLix.SharedDataLoader.UnityEngine
{
    public class ScriptableObject : global::UnityEngine.ScriptableObject
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    /// <summary>
    /// AllowMultiple lets one field carry several old names, each read back through oldName.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAs : Attribute
    {
        public FormerlySerializedAs(string oldName)
        {
            this.oldName = oldName;
        }

        public string oldName { get; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class Header : Attribute
    {
        public Header(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class Tooltip : Attribute
    {
        public Tooltip(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class Space : Attribute
    {
        /// <summary>
        /// A field marked Space with no argument gets a height of 8.
        /// </summary>
        public Space(float height = 8)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class Range : Attribute
    {
        public Range(float min, float max)
        {
        }
    }

    /// <summary>
    /// Its three properties are set as named arguments where the attribute is used; order stays 0
    /// when it is not given.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenu : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
        public int order { get; set; }
    }
}
