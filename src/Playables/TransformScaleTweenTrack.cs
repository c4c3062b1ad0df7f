/*
 * Declares a Timeline track of uniform scale clips bound to a Transform; its mixer takes one input
 * per clip and reads the binding from the output or playerData.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace LansaLix.Playables {
    [TrackColor( 0.2122642f, 0.4622642f, 0.1591759f )]
    [TrackBindingType( typeof( Transform ) )]
    [TrackClipType( typeof( TransformScaleTweenClip ) )]
    public class TransformScaleTweenTrack : TrackAsset {
        public override Playable CreateTrackMixer( PlayableGraph graph, GameObject go, int inputCount ) {
            return ScriptPlayable<TransformScaleTweenMixerBehaviour>.Create( graph, inputCount );
        }
    }
}
