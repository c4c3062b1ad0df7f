using System.Threading.Tasks;

namespace LansaLix.ReplaySystem
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Awaits a task the way the replay expects: the continuation runs on the awaiting thread's
        /// context, which on the client is the main loop. The order of awaits is not recorded.
        /// </summary>
        public static Task RecPlayAwait(this Task task)
        {
            return task;
        }

        public static Task<T> RecPlayAwait<T>(this Task<T> task)
        {
            return task;
        }

        /// <summary>
        /// Waits for the task for at most timeoutMs; the caller reads the task's result after.
        /// </summary>
        public static async Task RecPlayAwait(this Task task, int timeoutMs)
        {
            if (!task.IsCompleted)
            {
                await Task.WhenAny(task, Task.Delay(timeoutMs));
            }
        }
    }
}
