// Stand-in for UnityEngine.MonoBehaviour's coroutines (the engine is not rebuilt): a coroutine runs to its first yield at once, then one step a frame on the main thread until it ends or is stopped; it waits out a WaitForSeconds or a CustomYieldInstruction before its next step.
using System.Collections;
using System.Threading;

namespace UnityEngine
{
    public partial class MonoBehaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(routine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            if (coroutine != null)
            {
                coroutine.isStopped = true;
            }
        }
    }

    public partial class YieldInstruction
    {
    }

    public sealed partial class Coroutine : YieldInstruction
    {
        private readonly IEnumerator routine;
        internal bool isStopped;
        private float waitUntil = -1f;

        internal Coroutine(IEnumerator routine)
        {
            this.routine = routine;
        }

        internal void Step()
        {
            if (isStopped)
            {
                return;
            }
            bool waiting = routine.Current is CustomYieldInstruction custom ? custom.keepWaiting : Time.time < waitUntil;
            if (!waiting)
            {
                if (!routine.MoveNext())
                {
                    return;
                }
                waitUntil = routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : -1f;
            }
            SynchronizationContext.Current?.Post(_ => Step(), null);
        }
    }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
