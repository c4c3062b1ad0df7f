// Stand-in for Unity's Cinemachine package (not served by a registry): a virtual camera with its pipeline components, the brain that picks the live camera, and the Perlin noise component whose gains the shake tracks drive.
using UnityEngine;

namespace Cinemachine
{
    public partial class CinemachineComponentBase : MonoBehaviour
    {
    }

    public partial class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
    {
        public float m_AmplitudeGain = 1f;
        public float m_FrequencyGain = 1f;
    }

    /// <summary>
    /// Its pipeline components are the ones on its game object and below.
    /// </summary>
    public partial class CinemachineVirtualCamera : MonoBehaviour
    {
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase => GetComponentInChildren<T>(true);
    }

    public partial class CinemachineBrain : MonoBehaviour
    {
    }
}
