using System;

namespace LansaLix
{
    public static class StringExtensions
    {
        /// <summary>
        /// The enum value of that name (case as written); false, with the default value, for none.
        /// </summary>
        public static bool TryParseString<T>(this string text, out T value) where T : struct, Enum
        {
            return Enum.TryParse(text, false, out value);
        }
    }
}
