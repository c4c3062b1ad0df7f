using System;

namespace LansaLix.SharedDataLoader
{
    /// <summary>
    /// The localization table that holds the keys of a data class's localized fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class LocTableAttribute : Attribute
    {
        public LocTableAttribute(string tableName)
        {
            TableName = tableName;
        }

        public string TableName { get; }
    }

    /// <summary>
    /// Marks a string field as a localization key.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class LocalizeAttribute : Attribute
    {
        public LocalizeAttribute(bool isNew = true, bool shouldTranslateKeysInStandaloneMode = true)
        {
        }

        public bool ShouldSpecifyContext { get; set; }
        public bool IsTalk { get; set; }
        public bool HasExtraData { get; set; }
    }

    /// <summary>
    /// Marks a string field that holds the guid of another data object, kept as a string.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ScriptableObjectToGuidAttribute : Attribute
    {
        public ScriptableObjectToGuidAttribute(Type type)
        {
        }

        public ScriptableObjectToGuidAttribute(string label, Type type)
        {
        }
    }

    /// <summary>
    /// Marks a list of strings that hold the guids of other data objects.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ScriptableObjectToGuidListAttribute : Attribute
    {
        public ScriptableObjectToGuidListAttribute(string label, Type type)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class AssertNotNullAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class DisplayIfTrueAttribute : Attribute
    {
        public DisplayIfTrueAttribute(string fieldName)
        {
        }

        public DisplayIfTrueAttribute(string fieldName, object value)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ReadOnlyAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a localized field as a description, shown as a text area.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class DescriptionAttribute : Attribute
    {
    }
}
