using System;

namespace UnityCommon
{
    /// <summary>
    /// The values of an enum, read once, so callers don't allocate a new array each time.
    /// </summary>
    public sealed class EnumValuesCache<T> where T : struct, Enum
    {
        public readonly T[] Values = (T[])Enum.GetValues(typeof(T));
    }
}
