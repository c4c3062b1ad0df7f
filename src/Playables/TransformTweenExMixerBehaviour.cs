/*
 * Adds parabolic and bouncy paths to the transform tween mixer and re-targets clip endpoints from
 * an FxController. OnBehaviourPlay writes the controller's targeting endpoints into every clip
 * before the base setup runs, ProcessFrame writes them again the first time each clip reaches full
 * weight, and LerpPosition, called by the base mixer, turns normalised time into a position.
 */
using UnityEngine;
using UnityEngine.Playables;
using LansaLix.Ares;
using LansaLix.FxUtils;

namespace LansaLix.Playables {
    public class TransformTweenExMixerBehaviour : TransformTweenMixerBehaviour {
        public override Vector3 LerpPosition( TransformTweenBehaviour input, float t ) {
            // Any input that is not the extended behaviour, or a mode not handled below, goes to
            // the base interpolation.
            if ( input is TransformTweenExBehaviour transformTween ) {
                switch ( transformTween.tweenMode ) {
                    case TrajectoryMode.Linear: {
                        return CoreTween.Interpolate( CoreTween.Linear, transformTween.startingPosition, transformTween.endLocation.position, t );
                    }
                    // x and z move linearly, while y adds ParabolicHeight for the clip's random
                    // height on top of the straight line.
                    case TrajectoryMode.Parabolic: {
                        return new Vector3( CoreTween.Interpolate( CoreTween.Linear, transformTween.startingPosition.x, transformTween.endLocation.position.x, t ),
                                            CoreTween.Interpolate( CoreTween.Linear, transformTween.startingPosition.y, transformTween.endLocation.position.y, t ) + CoreTween.ParabolicHeight( transformTween.height, t ),
                                            CoreTween.Interpolate( CoreTween.Linear, transformTween.startingPosition.z, transformTween.endLocation.position.z, t ) );
                    }
                    case TrajectoryMode.Bouncy: {
                        return BouncyCurve.Lerp( transformTween.startingPosition, transformTween.endLocation.position, transformTween.count, transformTween.bounceScale, t );
                    }
                }
            }
            return base.LerpPosition( input, t );
        }

        public override void OnBehaviourPlay( Playable playable, FrameData info ) {
            int inputCount = playable.GetInputCount();

            for ( int i = 0; i < inputCount; i++ ) {
                // The cast assumes every input is a TransformTweenExBehaviour, which the track's
                // TrackClipType limit provides.
                var inputPlayable = (ScriptPlayable<TransformTweenExBehaviour>)playable.GetInput( i );
                TransformTweenExBehaviour input = inputPlayable.GetBehaviour();

                InitializeTweenParams( input );
            }

            base.OnBehaviourPlay( playable, info );
        }

        public override void ProcessFrame( Playable playable, FrameData info, object playerData ) {
            int inputCount = playable.GetInputCount();

            for ( int i = 0; i < inputCount; i++ ) {
                float inputWeight = playable.GetInputWeight( i );

                if ( inputWeight == 1.0f ) {
                    var inputPlayable = (ScriptPlayable<TransformTweenExBehaviour>)playable.GetInput( i );
                    TransformTweenExBehaviour input = inputPlayable.GetBehaviour();

                    // hasStarted limits this to one re-targeting per clip, taken at its first
                    // full-weight frame.
                    if ( !input.hasStarted ) {
                        input.hasStarted = true;
                        InitializeTweenParams( input );
                    }
                }
            }

            base.ProcessFrame( playable, info, playerData );
        }

        private void InitializeTweenParams( TransformTweenExBehaviour input ) {
            // Without a controller, as when the director has no FxController on itself or its
            // parents, or without resolved locations, the clip keeps its authored endpoints.
            if ( fxController == null ) {
                return;
            }

            if ( input.startLocation == null || input.endLocation == null ) {
                return;
            }
            fxController.GetTargetingEndpoints( out Vector3 targetStart, out Vector3 targetEnd );

            // The controller's endpoints are written onto the resolved start and end locations.
            input.startLocation.position = targetStart;
            input.endLocation.position = targetEnd;
        }

        public FxController fxController { get; set; }
    }
}
