using System.Threading.Tasks;
using UnityEngine;

namespace LansaLix.ReplaySystem.UnityTime
{
    /// <summary>
    /// Waits in a coroutine until the task is done; whether it is done goes through the replay.
    /// </summary>
    public sealed class WaitForTaskDone : CustomYieldInstruction
    {
        private readonly Task task;
        private bool isCompletedPrev;

        public WaitForTaskDone(Task task)
        {
            this.task = task;
        }

        public override bool keepWaiting
        {
            get
            {
                bool isCompleted = task.IsCompleted;
                ReplayHelper.Replay.RecPlayWaitForTaskDoneIsCompleted(ref isCompleted, ref isCompletedPrev);
                return !isCompleted;
            }
        }
    }
}
