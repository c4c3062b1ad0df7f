using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace LansaLix.Playables
{
    /// <summary>
    /// The path a tweened transform takes to its end.
    /// </summary>
    public enum TrajectoryMode
    {
        Linear,
        Parabolic,
        Bouncy,
    }

    /// <summary>
    /// A clip's tween: from its start location (or, without one, where the bound transform was
    /// when the timeline started) to its end location.
    /// </summary>
    [Serializable]
    public class TransformTweenBehaviour : PlayableBehaviour
    {
        public Transform startLocation;
        public Transform endLocation;
        public Vector3 startingPosition;
    }

    [Serializable]
    public class TransformTweenClip : PlayableAsset, ITimelineClipAsset
    {
        public ExposedReference<Transform> startLocation;
        public ExposedReference<Transform> endLocation;
        public TransformTweenBehaviour template = new TransformTweenBehaviour();

        public ClipCaps clipCaps => ClipCaps.Blending;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<TransformTweenBehaviour>.Create(graph, template);
            TransformTweenBehaviour behaviour = playable.GetBehaviour();
            behaviour.startLocation = startLocation.Resolve(graph.GetResolver());
            behaviour.endLocation = endLocation.Resolve(graph.GetResolver());
            return playable;
        }
    }

    /// <summary>
    /// Moves the bound transform along the tweens of the clips in effect, blended by their
    /// weights; clips without an end location are skipped. Where the weights leave room, the
    /// transform keeps its place.
    /// </summary>
    public class TransformTweenMixerBehaviour : PlayableBehaviour
    {
        protected Transform trackBinding;

        public virtual Vector3 LerpPosition(TransformTweenBehaviour input, float t)
        {
            return Vector3.Lerp(input.startingPosition, input.endLocation.position, t);
        }

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            trackBinding = info.output.GetUserData() as Transform;
            if (trackBinding == null)
            {
                return;
            }
            for (int i = 0; i < playable.GetInputCount(); i++)
            {
                TransformTweenBehaviour input = ((ScriptPlayable<TransformTweenBehaviour>)playable.GetInput(i)).GetBehaviour();
                input.startingPosition = input.startLocation != null ? input.startLocation.position : trackBinding.position;
            }
        }

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            if (trackBinding == null)
            {
                trackBinding = playerData as Transform;
            }
            if (trackBinding == null)
            {
                return;
            }
            Vector3 blendedPosition = Vector3.zero;
            float totalWeight = 0f;
            for (int i = 0; i < playable.GetInputCount(); i++)
            {
                float inputWeight = playable.GetInputWeight(i);
                var inputPlayable = (ScriptPlayable<TransformTweenBehaviour>)playable.GetInput(i);
                TransformTweenBehaviour input = inputPlayable.GetBehaviour();
                if (inputWeight <= 0f || input.endLocation == null)
                {
                    continue;
                }
                float t = (float)(inputPlayable.GetTime() / inputPlayable.GetDuration());
                blendedPosition += LerpPosition(input, t) * inputWeight;
                totalWeight += inputWeight;
            }
            if (totalWeight > 0f)
            {
                trackBinding.position = blendedPosition + trackBinding.position * (1f - totalWeight);
            }
        }
    }

    [TrackColor(0.855f, 0.8623f, 0.87f)]
    [TrackClipType(typeof(TransformTweenClip))]
    [TrackBindingType(typeof(Transform))]
    public class TransformTweenTrack : TrackAsset
    {
        public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            return ScriptPlayable<TransformTweenMixerBehaviour>.Create(graph, inputCount);
        }
    }

    /// <summary>
    /// The moment in an ability effect's timeline that lines up with the impact of the caster's
    /// animation.
    /// </summary>
    public class AbilityImpactMarker : Marker, INotification
    {
    }

    /// <summary>
    /// The moment in an ability effect's timeline at which its projectile is fired.
    /// </summary>
    public class AbilityFireMarker : Marker, INotification
    {
    }

    /// <summary>
    /// A material property set to a value.
    /// </summary>
    [Serializable]
    public class MaterialPropertyItem
    {
        public string name;
        public LansaLix.Ares.FxElement.MaterialPropertyType type;
        public float floatValue;
        public Color colorValue;
    }

    [Serializable]
    public class BrownianProceduralMotionBehaviour : PlayableBehaviour
    {
    }

    [Serializable]
    public class CyclicProceduralMotionBehaviour : PlayableBehaviour
    {
    }
}
