using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// The game's sound: what the visuals ask of it.
    /// </summary>
    public static partial class AudioSystem
    {
        public sealed partial class State
        {
            public partial interface IAudioRequest
            {
                int GetDefaultFootstepSoundType();
                void PlayFootstepSound(FootstepSoundType footstepSoundType, Vector3 position);
                void PlayOneShot(string eventName, Vector3 position);
            }
        }
    }

    public enum FootstepSoundType
    {
        None,
    }

    /// <summary>
    /// Marks a surface with the footstep sound walking on it makes.
    /// </summary>
    public partial class FootstepSound : MonoBehaviour
    {
        public FootstepSoundType footstepSoundType;
    }
}
