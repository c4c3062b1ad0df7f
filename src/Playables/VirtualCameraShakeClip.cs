/*
 * Timeline track that blends camera-shake gains onto the Perlin noise component of a bound
 * CinemachineVirtualCamera. Clip behaviours hold target amplitude and frequency. The mixer looks
 * up the Perlin component when it starts playing, and ProcessFrame does nothing until that lookup
 * has succeeded. Each frame it weights the clip gains, fills leftover weight with a baseline read
 * from the component, and stores what it wrote so later outside edits can be detected. Stopping
 * the graph or destroying the mixer zeroes the gains and drops both references.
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
    public class VirtualCameraShakeClip : PlayableAsset, ITimelineClipAsset
    {
        public ClipCaps clipCaps => ClipCaps.Blending;

        public VirtualCameraShakeBehaviour template = new VirtualCameraShakeBehaviour();
        
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<VirtualCameraShakeBehaviour>.Create(graph, template);
            var clone = playable.GetBehaviour();
            return playable;
        }
    }

    [Serializable]
    public class VirtualCameraShakeBehaviour : PlayableBehaviour
    {
        /// <summary>
        /// Target gains for this clip, blended by the mixer in proportion to the clip's weight.
        /// </summary>
        public float AmplitudeGain;
        public float FrequencyGain;
        
        public override void OnPlayableCreate(Playable playable) {}
    }

    // Timeline Track Property Mixer and Evaluation
    public class VirtualCameraShakeMixerBehaviour : PlayableBehaviour
    {
        float default_AmplitudeGain = 0f;
        float default_FrequencyGain = 0f;
        
        float assigned_AmplitudeGain = 0;
        float assigned_FrequencyGain = 0;
        /// <summary>
        /// Set from the track output's user data in OnBehaviourPlay rather than from playerData,
        /// and cleared on stop or destroy.
        /// </summary>
        public CinemachineVirtualCamera trackBinding { get; set; }
        
        public CinemachineBasicMultiChannelPerlin perlin { get; set; }
        
        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            trackBinding = info.output.GetUserData() as CinemachineVirtualCamera;
            
            if(trackBinding == null)
                return;

            // Null when the camera has no Perlin noise stage; the mixer then stays idle, because
            // ProcessFrame checks perlin.
            perlin = trackBinding.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();

            if (perlin != null)
            {
                perlin.m_AmplitudeGain = 0;
                perlin.m_FrequencyGain = 0;
            }
        }

        public override void OnGraphStop(Playable playable)
        {
            // No camera was resolved, so there is nothing to reset.
            if(trackBinding == null)
                return;
            
            if (perlin != null)
            {
                perlin.m_AmplitudeGain = 0;
                perlin.m_FrequencyGain = 0;
            }

            // Clearing both makes ProcessFrame return early until OnBehaviourPlay resolves the
            // camera again.
            trackBinding = null;
            perlin = null;
        }
        
        public override void OnPlayableDestroy(Playable playable)
        {
            if(trackBinding == null)
                return;

            if (perlin != null)
            {
                perlin.m_AmplitudeGain = 0;
                perlin.m_FrequencyGain = 0;
            }

            trackBinding = null;
            perlin = null;
        }

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            if(perlin == null)
               return;
            
            // Disable perlin shake messing with screenshots
            if(VisualEffectsSystem.screenShakeDisabled)
                return;
            

            // An outside edit since the last frame becomes the new baseline; an unchanged value
            // keeps the previous baseline.
            if(!Mathf.Approximately(perlin.m_AmplitudeGain, assigned_AmplitudeGain))
            {
                default_AmplitudeGain = perlin.m_AmplitudeGain;
            }
            if(!Mathf.Approximately(perlin.m_FrequencyGain, assigned_FrequencyGain))
            {
                default_FrequencyGain = perlin.m_FrequencyGain;
            }

            int inputCount = playable.GetInputCount();
            
            float appliedAmplitudeGain = 0;
            float appliedFrequencyGain = 0;
            float weightTotal = 0f;
            float strongestWeight = 0f;

            for (int i = 0; i < inputCount; i++)
            {
                float inputWeight = playable.GetInputWeight(i);
                ScriptPlayable<VirtualCameraShakeBehaviour> inputPlayable = (ScriptPlayable<VirtualCameraShakeBehaviour>)playable.GetInput(i);
                VirtualCameraShakeBehaviour input = inputPlayable.GetBehaviour();
                
                // A clip whose gain is below the component's current gain contributes negatively,
                // because Mathf.Sign gives -1 only for negative differences.
                float sign = Mathf.Sign(input.AmplitudeGain - perlin.m_AmplitudeGain);
                float sign2 = Mathf.Sign(input.FrequencyGain - perlin.m_FrequencyGain);
                
                appliedAmplitudeGain += sign * input.AmplitudeGain * inputWeight;
                appliedFrequencyGain += sign2 * input.FrequencyGain * inputWeight;
                weightTotal += inputWeight;

                if (inputWeight > strongestWeight)
                    strongestWeight = inputWeight;
            }

            // Remaining weight keeps the baseline. E.g. clips at gain 1 and 3, each with weight
            // 0.25, over baseline and current gain 2: signs -1 and 1 give -0.25 + 0.75 = 0.5, plus
            // 2 * 0.5 = 1.5.
            assigned_AmplitudeGain = appliedAmplitudeGain + default_AmplitudeGain * (1f - weightTotal);
            perlin.m_AmplitudeGain = assigned_AmplitudeGain;
            
            assigned_FrequencyGain = appliedFrequencyGain + default_FrequencyGain * (1f - weightTotal);
            perlin.m_FrequencyGain = assigned_FrequencyGain;
        }
    }

    // Timeline Track configuration
    [TrackClipType(typeof(VirtualCameraShakeClip))]
    [TrackBindingType(typeof(CinemachineVirtualCamera))]
    [TrackColor(0.9339623f, 0.2855103f, 0.05678175f)]
    public class VirtualCameraShakeTrack : TrackAsset
    {
        public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            // One mixer input per clip on the track.
            return ScriptPlayable<VirtualCameraShakeMixerBehaviour>.Create(graph, inputCount);
        }
    }
}
