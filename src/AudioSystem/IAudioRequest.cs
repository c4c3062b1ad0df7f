using UnityEngine;

namespace LansaLix.AudioSystem.State
{
    /// <summary>
    /// What scene objects may ask of the audio system.
    /// </summary>
    public partial interface IAudioRequest
    {
        /// <summary>
        /// The footstep sound of the ground where no surface says otherwise (a FootstepSoundType).
        /// </summary>
        int GetDefaultFootstepSoundType();

        void PlayFootstepSound(FootstepSoundType footstepSoundType, Vector3 position);

        void PlayOneShot(string eventName, Vector3 position);
    }
}
