using System;
using System.Threading.Tasks;

namespace LansaLix.Core
{
    /// <summary>
    /// A task awaited through the replay, with or without a result of type T.
    /// </summary>
    public struct TaskOrTaskRet<T>
    {
        private readonly Task task;

        public TaskOrTaskRet(Task<T> task)
        {
            this.task = task;
        }

        public AggregateException Exception => task?.Exception;
    }
}
