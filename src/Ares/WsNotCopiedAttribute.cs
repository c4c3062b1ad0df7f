using System;

namespace LansaLix.Ares
{
    /// <summary>
    /// Marks a field of a world-state system that CopyTo leaves out: a cache rebuilt from the
    /// copied state.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class WsNotCopiedAttribute : Attribute
    {
    }
}
