using System;
using System.Collections;
using LansaLix.EcsEventSystem;
using UnityEngine;
using UnityEngine.UI;

namespace LansaLix
{
    /// <summary>
    /// The engine side of a screen: shown or hidden as a whole, it turns the player's inputs into
    /// calls to its screen and fades out when the screen closes.
    /// </summary>
    public abstract class BaseScreenVisual : MonoBehaviour
    {
        [SerializeField] private CanvasGroup fadeCanvasGroup;
        [SerializeField] private float fadeOutSeconds = 0.25f;

        public abstract string GetResourceName();

        /// <summary>
        /// Where gamepad focus lands when the screen takes gamepad input.
        /// </summary>
        public virtual Selectable FirstGamepadSelectable => null;

        public bool IsVisible()
        {
            return gameObject.activeSelf;
        }

        public virtual void SetVisible(bool isVisible)
        {
            gameObject.SetActive(isVisible);
        }

        public virtual void SetLocked(bool isLocked)
        {
        }

        /// <summary>
        /// True when the input was used.
        /// </summary>
        public abstract bool ApplyScreenInput(InputSignal inputSignal, EcsComponents comps);

        protected virtual void OnDestroyInternal()
        {
        }

        private void OnDestroy()
        {
            OnDestroyInternal();
        }

        /// <summary>
        /// A hidden visual has nothing to fade, so onFaded runs at once.
        /// </summary>
        public void FadeOut(Action onFaded)
        {
            if (!gameObject.activeInHierarchy)
            {
                onFaded();
                return;
            }
            StartCoroutine(FadeOutRoutine(onFaded));
        }

        private IEnumerator FadeOutRoutine(Action onFaded)
        {
            yield return CoroutineHelper.WaitForSeconds(fadeOutSeconds, t =>
            {
                if (fadeCanvasGroup != null)
                {
                    fadeCanvasGroup.alpha = 1f - t;
                }
            });
            onFaded();
        }
    }
}
