// Stand-in for UnityEngine's components (the engine is not rebuilt): a component finds the components beside it; a behaviour is active when enabled on an active object; a script component runs coroutines through the engine-loop stand-in.
using System.Collections;

namespace UnityEngine
{
    public partial class Component
    {
        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();

        public bool TryGetComponent<T>(out T component) where T : class
        {
            component = GetComponent<T>();
            return component != null;
        }
    }

    public partial class Behaviour
    {
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public partial class MonoBehaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine) => EngineLoop.StopCoroutine(routine);
    }

    /// <summary>
    /// A running coroutine: a stack of nested routines, the innermost on top.
    /// </summary>
    public sealed partial class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly System.Collections.Generic.Stack<IEnumerator> routines = new System.Collections.Generic.Stack<IEnumerator>();
        internal float resumeTime;
        internal int startFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            routines.Push(routine);
        }
    }

    /// <summary>
    /// Yielded from a coroutine, it resumes once the given seconds of game time have passed.
    /// </summary>
    public sealed partial class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
