/*
 * Holds a unit's animator and a serialized list of ability animations, each pairing an animation
 * type and custom tag with a clip. TryGetAnimationEventTime scans that list in order for entries
 * whose type and custom tag both match the given tag and that have a clip. It returns the time of
 * the first event in such a clip whose function name equals the event name. IsBoundToTimeline
 * changes only through the two bind callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Animations;

namespace LansaLix.Ares
{
    /// <summary>
    /// Drives a unit's animator: its controller's parameters, the clips of its ability animations,
    /// and whether a timeline is driving it instead.
    /// </summary>
    public partial class AnimatorUpdater : MonoBehaviour
    {
        [Serializable]
        public sealed class AbilityAnimation
        {
            public AbilityAnimationType animationType;
            public string customAnimationTypeTag = string.Empty;
            public AnimationClip clip;
        }

        [SerializeField] private Animator animator;
        [SerializeField] private List<AbilityAnimation> abilityAnimations = new List<AbilityAnimation>();

        public Animator Animator => animator;

        public AnimatorControllerPlayable AnimatorControllerPlayable => animator.playable;

        public bool IsBoundToTimeline { get; private set; }

        public void OnBindToTimeline() => IsBoundToTimeline = true;

        public void OnUnbindFromTimeline() => IsBoundToTimeline = false;

        /// <summary>
        /// The time of the named event in the clip of the tagged ability animation.
        /// </summary>
        public bool TryGetAnimationEventTime(AbilityAnimationTypeTag animationTag, string eventName, out float eventTime)
        {
            foreach (AbilityAnimation abilityAnimation in abilityAnimations)
            {
                // A null custom tag is compared as empty, so it matches entries left at their
                // empty default. If a matching clip lacks the event, later matching entries are
                // still searched.
                if (abilityAnimation.animationType == animationTag.AnimationType && abilityAnimation.customAnimationTypeTag == (animationTag.CustomAnimationTypeTag ?? string.Empty) && abilityAnimation.clip != null)
                {
                    foreach (AnimationEvent animationEvent in abilityAnimation.clip.events)
                    {
                        if (animationEvent.functionName == eventName)
                        {
                            eventTime = animationEvent.time;
                            return true;
                        }
                    }
                }
            }
            // Callers must check the result, since 0 is also a valid event time.
            eventTime = 0f;
            return false;
        }
    }
}
