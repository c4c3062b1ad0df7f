// Stand-in for Unity's player loop (the engine is not rebuilt): what the engine does for script components. A component added to the loop gets Awake, then OnEnable when it is enabled and its object active; OnEnable and OnDisable follow its enabling and its object's activation; a component ended gets OnDisable (when it was enabled and active), then OnDestroy. A frame advances Time.time and Time.frameCount, calls Start on components new since the last frame, runs the work posted to the main thread (async continuations), then calls Update on every active component, runs the coroutines and calls LateUpdate.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace UnityEngine
{
    public static partial class EngineLoop
    {
        private static readonly List<MonoBehaviour> components = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> notStarted = new List<MonoBehaviour>();
        private static readonly MainThreadContext mainThreadContext = new MainThreadContext();

        internal static void Add(MonoBehaviour component)
        {
            components.Add(component);
            notStarted.Add(component);
            WithMainThreadContext(() => Wake(component));
        }

        private static void Wake(MonoBehaviour component)
        {
            Call(component, "Awake");
            if (component.isActiveAndEnabled)
                Call(component, "OnEnable");
        }

        /// <summary>
        /// wasEnabled: the component was enabled on an active object, so it is disabled first.
        /// </summary>
        internal static void Remove(MonoBehaviour component, bool wasEnabled)
        {
            if (components.Remove(component))
            {
                if (wasEnabled)
                    Call(component, "OnDisable");
                Call(component, "OnDestroy");
            }
            notStarted.Remove(component);
        }

        /// <summary>
        /// The enabled components of the loop on the object, and on its children that are active
        /// themselves, are told the object was activated or deactivated.
        /// </summary>
        internal static void ActiveChanged(GameObject gameObject, bool isActive)
        {
            foreach (Component component in gameObject.GetAllComponents().ToArray())
            {
                if (component is MonoBehaviour behaviour && behaviour.enabled)
                    EnabledChanged(behaviour, isActive);
            }
            foreach (Transform child in gameObject.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                    ActiveChanged(child.gameObject, isActive);
            }
        }

        internal static void EnabledChanged(MonoBehaviour component, bool isEnabled)
        {
            if (components.Contains(component))
                Call(component, isEnabled ? "OnEnable" : "OnDisable");
        }

        public static void RunFrame(float deltaTime)
        {
            Time.time += deltaTime;
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            WithMainThreadContext(() =>
            {
                MonoBehaviour[] toStart = notStarted.ToArray();
                notStarted.Clear();
                foreach (MonoBehaviour component in toStart)
                {
                    Call(component, "Start");
                }
                mainThreadContext.RunPosted();
                foreach (MonoBehaviour component in components.ToArray())
                {
                    if (IsRunning(component))
                        Call(component, "Update");
                }
                RunCoroutines();
                foreach (MonoBehaviour component in components.ToArray())
                {
                    if (IsRunning(component))
                        Call(component, "LateUpdate");
                }
            });
        }

        private static void WithMainThreadContext(Action action)
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(mainThreadContext);
            try
            {
                action();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        private static void Call(MonoBehaviour component, string message)
        {
            MethodInfo method = component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try
            {
                method?.Invoke(component, null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        /// <summary>
        /// Work posted to the main thread waits for the next frame.
        /// </summary>
        private sealed class MainThreadContext : SynchronizationContext
        {
            private readonly object postedLock = new object();
            private List<(SendOrPostCallback, object)> posted = new List<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback callback, object state)
            {
                lock (postedLock)
                {
                    posted.Add((callback, state));
                }
            }

            public void RunPosted()
            {
                List<(SendOrPostCallback callback, object state)> toRun;
                lock (postedLock)
                {
                    toRun = posted;
                    posted = new List<(SendOrPostCallback, object)>();
                }
                foreach ((SendOrPostCallback callback, object state) in toRun)
                {
                    callback(state);
                }
            }
        }
    }
}
