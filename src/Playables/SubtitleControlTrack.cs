/*
 * Declares a Timeline track of subtitle clips bound to an FxElementText. The mixer is created
 * without a template or binding and takes the text element from playerData on each frame;
 * GatherProperties only defers to the base.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using LansaLix.Ares;

namespace LansaLix.Playables {
    [TrackClipType( typeof( SubtitleControlClip ) )]
    [TrackBindingType( typeof( FxElementText ) )]
    [TrackColor(0.1394896f, 0.4411765f, 0.3413077f)]
    public class SubtitleControlTrack : TrackAsset {
        public override Playable CreateTrackMixer( PlayableGraph graph, GameObject go, int inputCount ) {
            return ScriptPlayable<SubtitleControlMixerBehaviour>.Create( graph, inputCount );
        }

        public override void GatherProperties( PlayableDirector director, IPropertyCollector driver ) {
            base.GatherProperties( director, driver );
        }
    }
}
