// Stand-in for Unity's player loop (the engine is not rebuilt): what the engine does for script components each frame. A frame advances Time.time, calls Start on components new since the last frame, runs the work posted to the main thread (async continuations), then calls Update on every component.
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
            WithMainThreadContext(() => Call(component, "Awake"));
        }

        internal static void Remove(MonoBehaviour component)
        {
            components.Remove(component);
            notStarted.Remove(component);
        }

        public static void RunFrame(float deltaTime)
        {
            Time.time += deltaTime;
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
                    Call(component, "Update");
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
