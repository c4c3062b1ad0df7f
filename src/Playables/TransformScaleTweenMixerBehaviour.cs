/*
 * Sets a bound Transform's uniform local scale from scale clips, then resets it to one on graph
 * stop. OnBehaviourPlay resolves the transform and marks every clip's progress as -1; ProcessFrame
 * lerps the fully weighted clip and snaps a clip that leaves full weight to its end scale.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace LansaLix.Playables {
    public class TransformScaleTweenMixerBehaviour : PlayableBehaviour {
        private Transform trackBinding;

        private Vector3 scaleCurrent;

        public override void OnBehaviourPlay( Playable playable, FrameData info ) {
            trackBinding = info.output.GetUserData() as Transform;
            if ( trackBinding == null ) {
                return;
            }

            int inputCount = playable.GetInputCount();

            for ( int i = 0; i < inputCount; i++ ) {
                var inputPlayable = (ScriptPlayable<TransformScaleTweenBehaviour>)playable.GetInput( i );
                TransformScaleTweenBehaviour input = inputPlayable.GetBehaviour();
                input.progress = -1;
            }
        }

        public override void OnGraphStop( Playable playable ) {
            if ( trackBinding == null ) {
                return;
            }

            scaleCurrent.Set(1.0f, 1.0f, 1.0f );
            // The scale goes to (1, 1, 1), not to the value the transform had before playing.
            trackBinding.localScale = scaleCurrent;
            trackBinding = null;
        }

        public override void ProcessFrame( Playable playable, FrameData info, object playerData ) {
            if ( playerData == null ) {
                return;
            }

            if ( trackBinding == null ) {
                trackBinding = playerData as Transform;
            }

            if ( trackBinding == null ) {
                return;
            }

            int inputCount = playable.GetInputCount();

            for ( int i = 0; i < inputCount; i++ ) {
                float inputWeight = playable.GetInputWeight( i );
                var inputPlayable = (ScriptPlayable<TransformScaleTweenBehaviour>)playable.GetInput( i );
                TransformScaleTweenBehaviour input = inputPlayable.GetBehaviour();
                float t = (float)( inputPlayable.GetTime() / inputPlayable.GetDuration() );
                // Exact equality means only a clip at full weight drives the scale; any blended
                // frame falls through to the snap check.
                if ( inputWeight == 1.0f ) {
                    float scale = Mathf.Lerp( input.scaleStart, input.scaleEnd, t );
                    input.progress = scale;

                    scaleCurrent.Set(scale, scale, scale);
                    trackBinding.localScale = scaleCurrent;
                }
                else if ( input.progress > 0 && input.progress < 1.0f ) {
                    input.progress = 1.0f;

                    scaleCurrent.Set( input.scaleEnd, input.scaleEnd, input.scaleEnd );
                    trackBinding.localScale = scaleCurrent;
                }
            }
        }
    }
}
