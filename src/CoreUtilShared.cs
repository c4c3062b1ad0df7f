namespace LansaLix
{
    public static class CoreUtilShared
    {
        /// <summary>
        /// True when min &lt;= value &lt; max, the range of an index into a list of max items.
        /// </summary>
        public static bool INRANGE(int value, int min, int max)
        {
            return value >= min && value < max;
        }

        /// <summary>
        /// Marks a value as used.
        /// </summary>
        public static void NoOp<T>(T value)
        {
        }
    }
}
