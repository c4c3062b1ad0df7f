// Stand-in for DOTween (not rebuilt): a colour tween on a UI graphic; the stand-in's tween reaches its end value at once.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset,
    }

    public partial class Tween
    {
        public void Kill()
        {
        }
    }

    public partial class Tweener : Tween
    {
    }

    public static partial class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T tween, float delay) where T : Tween => tween;

        public static T SetEase<T>(this T tween, Ease ease) where T : Tween => tween;
    }

    public static partial class ShortcutExtensions
    {
        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            target.color = endValue;
            return new Tweener();
        }
    }
}
