using System;
using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// Links the objects of a scene to the running app, once the app has bound them: until then
    /// the work waiting for it is kept.
    /// </summary>
    public sealed class ApplicationBinding : MonoBehaviour
    {
        private AudioSystem.State.IAudioRequest audioRequest;
        private Action onAppBound;

        public AudioSystem.State.IAudioRequest AudioRequest() => audioRequest;

        public void NotifyWhenAppBound(Action callback)
        {
            if (audioRequest != null)
            {
                callback();
            }
            else
            {
                onAppBound += callback;
            }
        }
    }

    public static class ApplicationBindingExtensions
    {
        /// <summary>
        /// The binding of the scene the object is in, found on it or its parents.
        /// </summary>
        [Obsolete("Reach the app through the systems' components instead.")]
        public static ApplicationBinding FindApplicationBinding(this GameObject gameObject, bool includeInactive)
        {
            return gameObject.GetComponentInParent<ApplicationBinding>();
        }
    }
}
