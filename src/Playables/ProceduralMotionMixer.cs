/*
 * Timeline track that drives a bound Transform with the procedural motion clips. Its mixer resets
 * local position and rotation before the clip behaviours run each frame, so each clip adds its
 * offset onto a zeroed pose. The track also passes its duration to an FxAbility found above the
 * director object, and registers the Transform fields so editor preview can restore them.
 */
using LansaLix.Ares;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using float3 = Unity.Mathematics.float3;
using Random = Unity.Mathematics.Random;

namespace LansaLix.Playables
{
    [System.Serializable]
    public class ProceduralMotionMixerBehaviour : PlayableBehaviour
    {
        public override void PrepareFrame(Playable playable, FrameData info)
        {
            Transform binding = info.output.GetUserData() as Transform;

            if (binding != null)
            {
                // PrepareFrame runs before the inputs' ProcessFrame, so this reset comes first;
                // any pose set elsewhere on this Transform is overwritten every frame.
                binding.localPosition = Vector3.zero;
                binding.localRotation = Quaternion.identity;
            }
        }
    }


    [TrackClipType(typeof(BrownianProceduralMotionClip))]
    [TrackClipType(typeof(CyclicProceduralMotionClip))]
    [TrackClipType(typeof(JitterProceduralMotionClip))]
    [TrackBindingType(typeof(Transform))]
    [TrackColor(0.4f, 0.4f, 0.4f)]
    public class ProceduralMotionTrack : TrackAsset
    {
        public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            var mixerPlayable = ScriptPlayable<ProceduralMotionMixerBehaviour>.Create(graph, inputCount);
            // Searches the director's object and its parents; when none is found the duration is
            // simply not reported.
            var fxAbility = go.GetComponentInParent<FxAbility>();
            if (fxAbility != null)
            {
                fxAbility.TimelineClipDuration = duration;
            }
            return mixerPlayable;
        }

        public override void GatherProperties(PlayableDirector director, IPropertyCollector driver)
        {
            Transform binding = director.GetGenericBinding(this) as Transform;

            if (binding == null)
                return;

            // Registering these serialized fields lets Timeline restore the Transform after
            // previewing in the editor.
            driver.AddFromName(binding, "m_LocalPosition");
            driver.AddFromName(binding, "m_LocalRotation");
        }
    }
}
