/*
 * Extends the transform tween clip with a trajectory mode, a random arc height or bounce count,
 * and a bounce scale. CreatePlayable builds the playable from fxTemplate, resolves the clip's
 * exposed start and end references through the graph, and rolls the random value for the chosen
 * mode.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using LansaLix.Ares;

namespace LansaLix.Playables {
    [Serializable]
    public class TransformTweenExBehaviour : TransformTweenBehaviour {
        public TrajectoryMode tweenMode;
        public float height;

        public int count;

        public bool hasStarted;

        public float minValue = 3;
        public float maxValue = 3;

        public float bounceScale = 0.5f;
    }

    [Serializable]
    public class TransformTweenExClip : TransformTweenClip {
        public TransformTweenExBehaviour fxTemplate = new TransformTweenExBehaviour();

        public override Playable CreatePlayable( PlayableGraph graph, GameObject owner ) {
            var playable = ScriptPlayable<TransformTweenExBehaviour>.Create( graph, fxTemplate );
            var behavior = playable.GetBehaviour();

            // Translate to transform binding
            behavior.startLocation = startLocation.Resolve( graph.GetResolver() );
            behavior.endLocation = endLocation.Resolve( graph.GetResolver() );

            switch ( behavior.tweenMode ) {
                case TrajectoryMode.Parabolic: {
                    // The float Range includes both ends; with the defaults of 3 and 3 the height
                    // is always 3.
                    behavior.height = UnityEngine.Random.Range( behavior.minValue, behavior.maxValue );
                    break;
                }
                case TrajectoryMode.Bouncy: {
                    // The int Range excludes the maximum, so a range of 2 to 5 gives 2, 3 or 4
                    // bounces.
                    behavior.count = UnityEngine.Random.Range( (int)behavior.minValue, (int)behavior.maxValue );
                    break;
                }
            }

            return playable;
        }
    }
}
