// Stand-in for UnityEngine.CustomYieldInstruction (the engine is not rebuilt): a coroutine step that goes on while keepWaiting is true.
using System.Collections;

namespace UnityEngine
{
    public abstract partial class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public void Reset()
        {
        }
    }
}
