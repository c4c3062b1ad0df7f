using UnityEngine;

namespace LansaLix
{
    public enum FootstepSoundType
    {
        None,
    }

    /// <summary>
    /// Marks a surface with the footstep sound walking on it makes.
    /// </summary>
    public sealed class FootstepSound : MonoBehaviour
    {
        public FootstepSoundType footstepSoundType;
    }
}
