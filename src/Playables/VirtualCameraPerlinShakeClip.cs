/*
 * Timeline track that blends Perlin camera-shake gains onto a bound
 * CinemachineBasicMultiChannelPerlin component. Each clip creates a playable from its serialized
 * template. The mixer caches the binding on its first frame, mixes clip gains by weight, and fills
 * any weight the clips leave with a baseline read from the component. Gains are zeroed when
 * playback starts, when the graph stops and when the mixer is destroyed, but only once the binding
 * has been cached.
 */
using System;
using Cinemachine;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace LansaLix.Playables
{
    // Timeline Clip property binding
    [Serializable]
    public class VirtualCameraPerlinShakeClip : PlayableAsset, ITimelineClipAsset
    {
        public ClipCaps clipCaps => ClipCaps.Blending;

        public VirtualCameraPerlinShakeBehaviour template = new VirtualCameraPerlinShakeBehaviour();
        
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<VirtualCameraPerlinShakeBehaviour>.Create(graph, template);
            var clone = playable.GetBehaviour();
            return playable;
        }
    }

    // Timeline Track Property Mixer and Evaluation
    public class VirtualCameraPerlinShakeMixerBehaviour : PlayableBehaviour
    {
        /// <summary>
        /// Baseline gains, captured whenever the component holds a value the mixer did not write,
        /// and blended in with whatever weight the clips leave over.
        /// </summary>
        float default_AmplitudeGain = 0f;
        float default_FrequencyGain = 0f;
        
        /// <summary>
        /// Last gains written by the mixer; comparing against them separates outside edits from the
        /// mixer's own output.
        /// </summary>
        float assigned_AmplitudeGain = 0;
        float assigned_FrequencyGain = 0;
        
        CinemachineBasicMultiChannelPerlin m_TrackBinding;
        
        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            // The binding is cached only in ProcessFrame, so on the first play this check fails
            // and nothing is reset.
            if(m_TrackBinding != null)
            {
                m_TrackBinding.m_AmplitudeGain = 0;
                m_TrackBinding.m_FrequencyGain = 0;
            }
        }

        public override void OnGraphStop(Playable playable)
        {
            if(m_TrackBinding != null)
            {
                m_TrackBinding.m_AmplitudeGain = 0;
                m_TrackBinding.m_FrequencyGain = 0;
            }
        }
        
        public override void OnPlayableDestroy(Playable playable)
        {
            if(m_TrackBinding != null)
            {
                m_TrackBinding.m_AmplitudeGain = 0;
                m_TrackBinding.m_FrequencyGain = 0;
            }
        }
        
        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            if (m_TrackBinding == null)
            {
                // Resolved once and kept for the mixer's lifetime; a later change of track binding
                // is not picked up.
                m_TrackBinding = playerData as  CinemachineBasicMultiChannelPerlin;
            }
            if(m_TrackBinding == null)
                return;
            
            // Disable perlin shake messing with screenshots
            if(VisualEffectsSystem.screenShakeDisabled)
                return;

            // A mismatch means something else changed the gain since the last frame, so that value
            // becomes the new baseline. E.g. assigned 0 but component at 1.2 gives a baseline of
            // 1.2.
            if(!Mathf.Approximately(m_TrackBinding.m_AmplitudeGain, assigned_AmplitudeGain))
            {
                default_AmplitudeGain = m_TrackBinding.m_AmplitudeGain;
            }
            if(!Mathf.Approximately(m_TrackBinding.m_FrequencyGain, assigned_FrequencyGain))
            {
                default_FrequencyGain = m_TrackBinding.m_FrequencyGain;
            }

            int inputCount = playable.GetInputCount();
            
            float appliedAmplitudeGain = 0;
            float appliedFrequencyGain = 0;
            float weightTotal = 0f;
            float strongestWeight = 0f;

            for (int i = 0; i < inputCount; i++)
            {
                float inputWeight = playable.GetInputWeight(i);
                ScriptPlayable<VirtualCameraPerlinShakeBehaviour> inputPlayable = (ScriptPlayable<VirtualCameraPerlinShakeBehaviour>)playable.GetInput(i);
                VirtualCameraPerlinShakeBehaviour input = inputPlayable.GetBehaviour();
                
                // Mathf.Sign returns 1 for zero, so a clip adds its gain when it is at or above
                // the component's current gain and subtracts it when below.
                float sign = Mathf.Sign(input.m_AmplitudeGain - m_TrackBinding.m_AmplitudeGain);
                float sign2 = Mathf.Sign(input.m_FrequencyGain - m_TrackBinding.m_FrequencyGain);
                
                appliedAmplitudeGain += sign * input.m_AmplitudeGain * inputWeight;
                appliedFrequencyGain += sign2 * input.m_FrequencyGain * inputWeight;
                weightTotal += inputWeight;

                if (inputWeight > strongestWeight)
                    strongestWeight = inputWeight;
            }

            // Leftover weight is filled with the baseline. E.g. one clip at gain 2 with weight 0.5
            // over baseline and current gain 1.2: sign is 1, so 1.0 + 1.2 * 0.5 = 1.6. With every
            // input at zero weight the baseline is written back unchanged.
            assigned_AmplitudeGain = appliedAmplitudeGain + default_AmplitudeGain * (1f - weightTotal);
            m_TrackBinding.m_AmplitudeGain = assigned_AmplitudeGain;
            
            assigned_FrequencyGain = appliedFrequencyGain + default_FrequencyGain * (1f - weightTotal);
            m_TrackBinding.m_FrequencyGain = assigned_FrequencyGain;
        }
    }

    // Timeline Track configuration
    [TrackClipType(typeof(VirtualCameraPerlinShakeClip))]
    [TrackBindingType(typeof(CinemachineBasicMultiChannelPerlin))]
    [TrackColor(0.5566038f, 0.06563723f, 0.3111205f)]
    public class VirtualCameraPerlinShakeTrack : TrackAsset
    {
        public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            // One mixer input per clip on the track.
            return ScriptPlayable<VirtualCameraPerlinShakeMixerBehaviour>.Create(graph, inputCount);
        }

        public override void GatherProperties(PlayableDirector director, IPropertyCollector driver) {
            // Defers entirely to the base implementation; nothing extra is registered here.
            base.GatherProperties(director, driver);
        }
    }
}
