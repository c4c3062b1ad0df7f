/*
 * Declares the extended transform tween track bound to a Transform. CreateTrackMixer looks up an
 * FxController on the director's object or its parents and gives it to the mixer; with none found,
 * the mixer keeps the clips' authored endpoints.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using LansaLix.Ares;

namespace LansaLix.Playables {
    [TrackColor( 0.855f, 0.8623f, 0.87f )]
    [TrackClipType( typeof( TransformTweenExClip ) )]
    [TrackBindingType( typeof( Transform ) )]
    public class TransformTweenExTrack : TransformTweenTrack {
        public override Playable CreateTrackMixer( PlayableGraph graph, GameObject go, int inputCount ) {
            var mixer = ScriptPlayable<TransformTweenExMixerBehaviour>.Create( graph, inputCount );

            var fxController = go.GetComponentInParent<FxController>();
            if ( fxController != null ) {
                var mixerPlayable = mixer.GetBehaviour();
                mixerPlayable.fxController = fxController;
            }

            return mixer;
        }
    }
}
