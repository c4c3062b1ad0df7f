using System;

namespace LansaLix.Ares
{
    /// <summary>
    /// Marks a field that holds a connection descriptor tag of the given type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ConnectionDescriptorReferenceAttribute : Attribute
    {
        public ConnectionDescriptorReferenceAttribute(ConnectionDescriptorType type)
        {
        }
    }

    /// <summary>
    /// Marks a list field of connection descriptor tags of the given type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ConnectionDescriptorListAttribute : Attribute
    {
        public ConnectionDescriptorListAttribute(ConnectionDescriptorType type)
        {
        }
    }

    /// <summary>
    /// Marks a proc type field that offers only the procs an action node can run on.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ActionNodeProcsOnlyAttribute : Attribute
    {
    }
}
