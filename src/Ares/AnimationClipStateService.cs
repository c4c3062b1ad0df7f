using System;
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares
{
    /// <summary>
    /// Plays named clips on a unit's animator layer outside its controller: clips are added by
    /// name and played through a queue, the head of which is playing.
    /// </summary>
    public partial class AnimationClipStateService
    {
        private readonly Dictionary<string, (AnimationClip clip, WrapMode wrapMode)> states = new Dictionary<string, (AnimationClip, WrapMode)>();
        private readonly List<string> queue = new List<string>();
        private AnimatorUpdater animatorUpdater;

        public bool IsPlayingAnyClip => queue.Count > 0;
        public bool IsDonePlayingClips => queue.Count == 0;

        /// <summary>
        /// Full while a clip plays, none otherwise.
        /// </summary>
        public float ServiceOutputBlendWeight => IsPlayingAnyClip ? 1f : 0f;

        public void Initialize(AnimatorUpdater setAnimatorUpdater, string debugName, int layerIndex)
        {
            animatorUpdater = setAnimatorUpdater;
        }

        /// <summary>
        /// Forgets the animator, the clips and the queue.
        /// </summary>
        public void Deinitialize()
        {
            animatorUpdater = null;
            states.Clear();
            queue.Clear();
        }

        public bool HasState(string stateName) => states.ContainsKey(stateName);

        public void AddClip(AnimationClip clip, string stateName, WrapMode wrapMode)
        {
            states[stateName] = (clip, wrapMode);
        }

        /// <summary>
        /// CompleteOthers plays the clip after those queued; PlayNow replaces them.
        /// </summary>
        public void CrossFadeQueued(string stateName, float fadeLength, QueueMode queueMode)
        {
            if (!states.ContainsKey(stateName))
            {
                return;
            }
            if (queueMode == QueueMode.PlayNow)
            {
                queue.Clear();
            }
            queue.Add(stateName);
        }

        public void RewindAllClips()
        {
        }

        public void StopAllStates() => queue.Clear();

        public void KillAllStates(float fadeLength) => queue.Clear();
    }

    /// <summary>
    /// A clip an effect plays on its unit, with the wrap mode it plays in.
    /// </summary>
    [Serializable]
    public partial class FxAnimData
    {
        public AnimationClip clip;
        public WrapMode clipWrapModeOverride = WrapMode.Default;

        public bool IsValidClip() => clip != null;

        public void CrossFadeClipQueued(AnimationClipStateService service, float fadeLength, QueueMode queueMode)
        {
            service.CrossFadeQueued(clip.name, fadeLength, queueMode);
        }
    }
}
