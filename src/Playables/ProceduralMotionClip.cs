/*
 * Defines three Timeline clip assets for procedural Transform motion, plus the jitter behaviour
 * itself; each clip creates a playable from its own serialized behaviour template and allows
 * blending and extrapolation. The jitter behaviour derives a pseudo-random offset from the
 * playable's local time and a seed, scales it by the clip weight and adds it to the bound
 * Transform. It relies on the track mixer resetting that Transform each frame, so offsets from
 * earlier frames do not pile up.
 */
using System;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using float3 = Unity.Mathematics.float3;
using Random = Unity.Mathematics.Random;

namespace LansaLix.Playables
{
    [Serializable]
    public class BrownianProceduralMotionClip : PlayableAsset, ITimelineClipAsset
    {
        public ClipCaps clipCaps => ClipCaps.Blending | ClipCaps.Extrapolation ;
        
        public BrownianProceduralMotionBehaviour template = new BrownianProceduralMotionBehaviour();

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            var playable = ScriptPlayable<BrownianProceduralMotionBehaviour>.Create(graph, this.template);
            return playable;
        }
    }

    [Serializable]
    public class CyclicProceduralMotionClip : PlayableAsset, ITimelineClipAsset
    {
        public ClipCaps clipCaps => ClipCaps.Blending | ClipCaps.Extrapolation ;
        
        public CyclicProceduralMotionBehaviour template = new CyclicProceduralMotionBehaviour();

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            var playable = ScriptPlayable<CyclicProceduralMotionBehaviour>.Create(graph, this.template);
            return playable;
        }
    }

    [Serializable]
    public class JitterProceduralMotionBehaviour : PlayableBehaviour
    {
        public Vector3 positionAmount = Vector3.one * 0.1f;
        public Vector3 rotationAmount = Vector3.one * 3f;

        public uint randomSeed;
        
        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            var binding = playerData as Transform;

            if (binding == null)
                return;

            // Local time in microseconds, wrapped below 0x0FFFFFFF, becomes part of the seed, so
            // the same time gives the same offset and scrubbing is repeatable; e.g. 0.5 s gives
            // 500000.
            uint timeParamU = (uint)(((float)playable.GetTime()*1000000) % (float)(0x0FFFFFFF));
            
            // Addition binds tighter than XOR, so the seed is (randomSeed + 1) XOR the time value.
            Random rng = new Random(this.randomSeed+1 ^ timeParamU);
            
            float3 target_p = rng.NextFloat3();
            float3 target_r = rng.NextFloat3();
            
            // NextFloat3 gives [0,1) per axis; times 2 minus 1 maps it to [-1,1), then amount and
            // weight scale it. E.g. 0.75 with amount 0.1 and weight 0.5 gives 0.5 * 0.1 * 0.5 =
            // 0.025.
            target_p = ((target_p * 2.0f) - 1.0f) * (float3)this.positionAmount * info.weight;
            target_r = ((target_r * 2.0f) - 1.0f) * (float3)this.rotationAmount * info.weight;

            // Position is added and rotation is applied in front of the current rotation, so
            // several clips blending on one track stack their offsets.
            binding.localPosition += (Vector3) target_p;
            binding.localRotation = Quaternion.Euler((Vector3) target_r) * binding.localRotation;
            
        }
    }

    [Serializable]
    public class JitterProceduralMotionClip : PlayableAsset, ITimelineClipAsset
    {
        public ClipCaps clipCaps => ClipCaps.Blending | ClipCaps.Extrapolation ;
        
        public JitterProceduralMotionBehaviour template = new JitterProceduralMotionBehaviour();

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            var playable = ScriptPlayable<JitterProceduralMotionBehaviour>.Create(graph, this.template);
            return playable;
        }
    }
}
