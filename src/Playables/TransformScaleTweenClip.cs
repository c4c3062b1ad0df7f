/*
 * Defines a clip that tweens a uniform scale from scaleStart to scaleEnd, allowing speed changes
 * but not blending. progress is run-time state owned by the scale mixer, which resets it to -1 on
 * play and stores the last applied scale in it.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace LansaLix.Playables {
    [Serializable]
    public class TransformScaleTweenBehaviour : PlayableBehaviour {
        public float scaleStart;
        public float scaleEnd;

        public float progress;

        public override void OnPlayableCreate( Playable playable ) {

        }
    }

    [Serializable]
    public class TransformScaleTweenClip : PlayableAsset, ITimelineClipAsset {
        public TransformScaleTweenBehaviour template = new TransformScaleTweenBehaviour();

        public ClipCaps clipCaps {
            get {
                return ClipCaps.SpeedMultiplier;
            }
        }

        public override Playable CreatePlayable( PlayableGraph graph, GameObject owner ) {
            var playable = ScriptPlayable<TransformScaleTweenBehaviour>.Create( graph, template );
            var behaviour = playable.GetBehaviour();

            return playable;
        }
    }
}
