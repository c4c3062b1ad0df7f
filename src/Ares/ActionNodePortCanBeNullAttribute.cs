using System;

namespace LansaLix.Ares
{
    /// <summary>
    /// Marks an action-node port that has no backing value and may be left unconnected; it then
    /// gives the empty value (the invalid handle, an empty id).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ActionNodePortCanBeNullAttribute : Attribute
    {
    }
}
