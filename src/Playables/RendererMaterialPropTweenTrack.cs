/*
 * Declares a Timeline track of material tween clips bound to a Renderer. CreateTrackMixer reads
 * the renderer bound to this track from the PlayableDirector on the given object and hands it to a
 * mixer built from the template, which carries the track's start and stop items.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace LansaLix.Playables {
    [TrackColor( 0.4216581f, 0.1722143f, 0.8113208f )]
    [TrackClipType( typeof( RendererMaterialPropTweenClip ) )]
    [TrackBindingType( typeof( Renderer ) )]
    public class RendererMaterialPropTweenTrack : TrackAsset {
        public RendererMaterialPropTweenMixerBehaviour template = new RendererMaterialPropTweenMixerBehaviour();

        public override Playable CreateTrackMixer( PlayableGraph graph, GameObject go, int inputCount ) {
            var trackBinding = go.GetComponent<PlayableDirector>().GetGenericBinding( this ) as Renderer;
            var mixer = ScriptPlayable<RendererMaterialPropTweenMixerBehaviour>.Create( graph, template, inputCount );
            var playable = mixer.GetBehaviour();
            playable.trackBinding = trackBinding;

            return mixer;
        }
    }
}
