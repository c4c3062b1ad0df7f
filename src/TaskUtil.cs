using System.Threading.Tasks;

namespace LansaLix
{
    public static class TaskUtil
    {
        /// <summary>
        /// Blocks the calling thread until the task is done, and gives its result.
        /// </summary>
        public static T WaitForResult<T>(Task<T> task)
        {
            return task.GetAwaiter().GetResult();
        }
    }
}
