using System;
using LansaLix.Loading;
using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// A wait that holds a game-state transition until its predicate holds, or until its timeout
    /// (when it has one) runs out. onDone is told which of the two ended it.
    /// </summary>
    public sealed class WaitForPredicate
    {
        private readonly string name;
        private readonly Func<LoadingWaitList.Components, bool> predicate;
        private readonly float? timeoutSecs;
        private readonly Action<LoadingWaitList.Components, bool, float> onDone;
        /// <summary>
        /// How the loading screen shows while this wait is pending.
        /// </summary>
        private readonly LoadingScreen.DisplayStyle displayStyle;
        private float startTime;

        public WaitForPredicate(string name, Func<LoadingWaitList.Components, bool> predicate, float? timeoutSecs = null, LoadingScreen.DisplayStyle displayStyle = LoadingScreen.DisplayStyle.None)
        {
            this.name = name;
            this.predicate = predicate;
            this.timeoutSecs = timeoutSecs;
            this.displayStyle = displayStyle;
        }

        public WaitForPredicate(string name, Func<LoadingWaitList.Components, bool> predicate, float timeoutSecs, Action<LoadingWaitList.Components, bool, float> onDone)
            : this(name, predicate, timeoutSecs)
        {
            this.onDone = onDone;
        }

        internal void Start()
        {
            startTime = Time.time;
        }

        /// <summary>
        /// True once the wait is over.
        /// </summary>
        internal bool Update(LoadingWaitList.Components comps)
        {
            if (predicate(comps))
            {
                onDone?.Invoke(comps, false, timeoutSecs ?? 0f);
                return true;
            }
            if (timeoutSecs.HasValue && Time.time - startTime >= timeoutSecs.Value)
            {
                Log.Warning(LogGroups.Gameflow, $"Wait {name} timed out after {timeoutSecs.Value} s");
                onDone?.Invoke(comps, true, timeoutSecs.Value);
                return true;
            }
            return false;
        }
    }
}
