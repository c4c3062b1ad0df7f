/*
 * Holds per-clip subtitle data, a localized string with a color and font size, and turns each clip
 * into a playable built from its template. Blending caps let clips overlap so the subtitle mixer
 * can cross-fade color and size by weight.
 */
using System;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using LansaLix.Ares;

namespace LansaLix.Playables {
    [Serializable]
    public class SubtitleControlBehaviour : PlayableBehaviour {
        public LocalizedString text;
        public Color color = Color.white;
        public int fontSize = 14;
    }

    [Serializable]
    public class SubtitleControlClip : PlayableAsset, ITimelineClipAsset {
        public SubtitleControlBehaviour template = new SubtitleControlBehaviour();

        public ClipCaps clipCaps {
            get {
                return ClipCaps.Blending;
            }
        }

        public override Playable CreatePlayable( PlayableGraph graph, GameObject owner ) {
            var playable = ScriptPlayable<SubtitleControlBehaviour>.Create( graph, template );
            return playable;
        }
    }
}
