using Cinemachine;
using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// The World scene's root: where its effects are placed, its camera brain and the camera
    /// following the local player's unit.
    /// </summary>
    public class WorldController : MonoBehaviour
    {
        [SerializeField] private Transform worldContainerFx;
        [SerializeField] private CinemachineBrain cameraBrain;
        [SerializeField] private CinemachineVirtualCamera localUnitCamera;

        public Transform GetWorldContainerFx() => worldContainerFx;
        public CinemachineBrain GetCameraBrain() => cameraBrain;
        public CinemachineVirtualCamera GetLocalUnitCamera() => localUnitCamera;
    }
}
