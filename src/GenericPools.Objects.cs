using System.Text;
using System.Threading;

namespace LansaLix
{
    /// <summary>
    /// An object pooled for a while, of which at most this many are expected out at once.
    /// </summary>
    public interface IGenericPoolObjectMaxExpectedSize
    {
        int GetGenericPoolMaxExpectedSize();
    }

    /// <summary>
    /// Having more out than expected is an error (a leak) rather than a note.
    /// </summary>
    public interface IGenericPoolObjectErrorWhenOverMaxExpected
    {
    }

    public static partial class GenericPools
    {
        private static class OutCount<T>
        {
            public static int count;
        }

        /// <summary>
        /// An object lent until Release; it comes as it was released.
        /// </summary>
        public static T Get<T>() where T : class, new()
        {
            T item = GetPool(() => new GenericPool<T>()).Get();
            int count = Interlocked.Increment(ref OutCount<T>.count);
            if (item is IGenericPoolObjectMaxExpectedSize sized && count > sized.GetGenericPoolMaxExpectedSize())
            {
                string message = $"{count} {typeof(T).Name} out of the pool, more than the {sized.GetGenericPoolMaxExpectedSize()} expected";
                if (item is IGenericPoolObjectErrorWhenOverMaxExpected)
                {
                    Log.Error(LogGroups.Engine, message);
                }
                else
                {
                    Log.Warning(LogGroups.Engine, message);
                }
            }
            return item;
        }

        public static UsingGenericPoolObject<StringBuilder> GetStringBuilder(out StringBuilder stringBuilder)
        {
            stringBuilder = Pool<StringBuilder>.Take();
            return new UsingGenericPoolObject<StringBuilder>(stringBuilder, sb => sb.Clear());
        }
    }
}
