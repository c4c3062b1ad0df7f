using System;
using System.Collections.Generic;
using LansaLix.AudioSystem.State;
using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// Hands the running application's services to scene objects. The client's start binds it;
    /// objects that look for it before then are told once it is bound.
    /// </summary>
    public sealed class ApplicationBinding : MonoBehaviour
    {
        internal static readonly List<ApplicationBinding> bindings = new List<ApplicationBinding>();

        private readonly List<Action> onBound = new List<Action>();
        private IAudioRequest audioRequest;

        private void Awake()
        {
            bindings.Add(this);
        }

        private void OnDestroy()
        {
            bindings.Remove(this);
        }

        public void Bind(IAudioRequest setAudioRequest)
        {
            audioRequest = setAudioRequest;
            foreach (Action action in onBound)
            {
                action();
            }
            onBound.Clear();
        }

        /// <summary>
        /// Runs at once when the application is bound already.
        /// </summary>
        public void NotifyWhenAppBound(Action action)
        {
            if (audioRequest != null)
            {
                action();
                return;
            }
            onBound.Add(action);
        }

        public IAudioRequest AudioRequest()
        {
            return audioRequest;
        }
    }

    public static class ApplicationBindingExtensions
    {
        /// <summary>
        /// The binding of the running application: the first one on an active object, or on any
        /// object with includeInactive.
        /// </summary>
        [Obsolete("Searches every binding; keep the one found.")]
        public static ApplicationBinding FindApplicationBinding(this GameObject gameObject, bool includeInactive)
        {
            return ApplicationBinding.bindings.Find(binding => includeInactive || binding.gameObject.activeInHierarchy);
        }
    }
}
