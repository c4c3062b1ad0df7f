/*
 * Sets a UI Graphic's colour to an indexed entry from a serialized list or to any colour, either
 * instantly or as a DOTween colour tween. The index-based calls check the index, forward to the
 * colour overload and record the index, which ToggleColor then advances and wraps. Only one tween
 * is held at a time: each new set kills the previous one, and OnDestroy kills any still running.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace LansaLix
{
    /// <summary>
    /// Swaps the color of a graphic to one of an array of colors. Designed for toggles.
    /// </summary>
    [RequireComponent(typeof(Graphic))]
    public sealed class ColorSwapper : MonoBehaviour
    {
        [SerializeField] private List<Color> colors;
        private int currentColorIndex;

        private Graphic graphic;

        [ContextMenu("ToggleColor")]
        public void ToggleColor()
        {
            // Wraps to 0 past the last entry, so with three colours index 2 moves to 0. With an
            // empty list, SetColor(0) returns false and nothing changes.
            currentColorIndex++;
            if (currentColorIndex > colors.Count - 1)
                currentColorIndex = 0;

            SetColor(currentColorIndex);
        }
        public bool SetAlternativeColor(bool alternative, float tweenTime = 0f, Ease tweenEasing = Ease.Unset, float delay = 0f)
        {
            // false maps to index 0 and true to index 1. The call returns false when the list has
            // too few entries.
            return SetColor(alternative ? 1 : 0, tweenTime, tweenEasing, delay);
        }
        public bool SetColor(int index, float tweenTime = 0f, Ease tweenEasing = Ease.Unset, float delay = 0f)
        {
            if (index >= 0 && index < colors.Count)
            {
                SetColor(colors[index], tweenTime, tweenEasing, delay);
                currentColorIndex = index;
                return true;
            }

            return false;
        }

        private DG.Tweening.Tween _setColorTween;

        void OnDestroy()
        {
            _setColorTween?.Kill();
        }

        public void SetColor(Color color, float tweenTime = 0f, Ease tweenEasing = Ease.Unset, float delay = 0f)
        {
            if (graphic == null)
            {
                graphic = GetComponent<Graphic>();
            }

            if (tweenTime > 0)
            {
                _setColorTween?.Kill();
                _setColorTween = graphic.DOColor(color, tweenTime).SetDelay(delay);
                if( tweenEasing != Ease.Unset )
                    _setColorTween.SetEase( tweenEasing );
            }
            else
            {
                // An instant set kills any running tween first so it cannot overwrite this
                // colour.
                _setColorTween?.Kill();
                graphic.color = color;
            }
        }
    }
}
