// Stand-in for Unity's player loop (the engine is not rebuilt): coroutines run their first step when started and the rest after each frame's updates; a step that yields null waits a frame, WaitForSeconds waits game time, a custom instruction or nested routine waits until it is done.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class EngineLoop
    {
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static int frameCount;

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine) { startFrame = frameCount };
            if (Step(coroutine))
            {
                coroutines.Add(coroutine);
            }
            return coroutine;
        }

        internal static void StopCoroutine(Coroutine coroutine)
        {
            coroutines.Remove(coroutine);
        }

        /// <summary>
        /// Copied components join the loop together; each one's Awake (and OnEnable) runs once all
        /// have joined.
        /// </summary>
        internal static void AddCopies(List<MonoBehaviour> copies)
        {
            components.AddRange(copies);
            notStarted.AddRange(copies);
            WithMainThreadContext(() => copies.ForEach(Wake));
        }

        private static bool IsRunning(MonoBehaviour component) => components.Contains(component) && component.isActiveAndEnabled;

        /// <summary>
        /// Coroutines started during this frame's updates wait for the next frame.
        /// </summary>
        private static void RunCoroutines()
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (!components.Contains(coroutine.owner))
                {
                    coroutines.Remove(coroutine);
                }
                else if (coroutine.startFrame != frameCount && coroutines.Contains(coroutine) && Time.time >= coroutine.resumeTime && !Step(coroutine))
                {
                    coroutines.Remove(coroutine);
                }
            }
            frameCount++;
        }

        /// <summary>
        /// Runs the coroutine up to its next wait; false once it has finished.
        /// </summary>
        private static bool Step(Coroutine coroutine)
        {
            while (coroutine.routines.Count > 0)
            {
                IEnumerator routine = coroutine.routines.Peek();
                if (!routine.MoveNext())
                {
                    coroutine.routines.Pop();
                    continue;
                }
                switch (routine.Current)
                {
                    case WaitForSeconds wait:
                        coroutine.resumeTime = Time.time + wait.seconds;
                        return true;
                    case IEnumerator nested:
                        coroutine.routines.Push(nested);
                        continue;
                    default:
                        return true;
                }
            }
            return false;
        }
    }
}
