/*
 * Timeline clip asset that hands the graph a playable built from its serialized
 * ParticleSystemControlPlayable template, so rates edited on the clip reach playback.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace LansaLix.Playables
{
    [Serializable]
    public class ParticleSystemControlClip : PlayableAsset, ITimelineClipAsset
    {
        /// <summary>
        /// Blending only: Timeline offers ease-in and blend curves for this clip but no
        /// extrapolation.
        /// </summary>
        public ClipCaps clipCaps => ClipCaps.Blending;

        public ParticleSystemControlPlayable template = new ParticleSystemControlPlayable();
        
        public override Playable CreatePlayable (PlayableGraph graph, GameObject go)
        {
            var playable = ScriptPlayable<ParticleSystemControlPlayable>.Create(graph, template);
            return playable;
        }
    }
}
