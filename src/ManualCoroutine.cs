using System.Collections;
using System.Collections.Generic;

namespace LansaLix
{
    /// <summary>
    /// A coroutine stepped by its owner's update rather than by the engine. An iterator that yields
    /// another iterator runs it to its end before going on; a yield of anything else, null for
    /// instance, waits for the next Update.
    /// </summary>
    public sealed class ManualCoroutine
    {
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();

        public void Start(IEnumerator routine)
        {
            stack.Clear();
            stack.Push(routine);
        }

        public void Stop()
        {
            stack.Clear();
        }

        public bool IsRunning()
        {
            return stack.Count > 0;
        }

        public void Update()
        {
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                return;
            }
        }
    }
}
