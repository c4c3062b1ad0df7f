// Stand-in for the game's audio system (FMOD playback is not here): a request plays nothing, and the ground has no footstep sound of its own.
using UnityEngine;

namespace LansaLix.AudioSystem.State
{
    public sealed partial class AudioRequestStandIn : IAudioRequest
    {
        public int GetDefaultFootstepSoundType() => (int)FootstepSoundType.None;

        public void PlayFootstepSound(FootstepSoundType footstepSoundType, Vector3 position)
        {
        }

        public void PlayOneShot(string eventName, Vector3 position)
        {
        }
    }
}
