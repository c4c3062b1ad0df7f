using System;
using UnityEngine.Playables;

namespace LansaLix.Playables
{
    /// <summary>
    /// A clip's noise gains for the camera's Perlin shake.
    /// </summary>
    [Serializable]
    public class VirtualCameraPerlinShakeBehaviour : PlayableBehaviour
    {
        public float m_AmplitudeGain;
        public float m_FrequencyGain;
    }
}
