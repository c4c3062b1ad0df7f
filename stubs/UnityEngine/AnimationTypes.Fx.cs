// Stand-in for UnityEngine (the engine is not rebuilt): how a clip wraps, how a queued clip waits, and the events placed on a clip.
using System;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8,
    }

    public enum QueueMode
    {
        CompleteOthers = 0,
        PlayNow = 2,
    }

    [Serializable]
    public partial class AnimationEvent
    {
        public string functionName = string.Empty;
        public float time;
    }

    public partial class AnimationClip
    {
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
    }

    public partial class Animator
    {
        public Animations.AnimatorControllerPlayable playable;
    }
}
