using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// A tween's progress over a duration, with the easing curves and interpolations the effects
    /// use. The default value has no duration, so it counts as completed.
    /// </summary>
    public struct CoreTween
    {
        public delegate float Easing(float t);

        private float duration;
        private float elapsed;

        public static float Linear(float t) => t;

        public static float SineEaseInOut(float t) => -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;

        public static float CubicEaseInOut(float t)
        {
            if (t < 0.5f)
            {
                return 4f * t * t * t;
            }
            float f = -2f * t + 2f;
            return 1f - f * f * f / 2f;
        }

        public static float Interpolate(Easing easing, float start, float end, float t) => start + (end - start) * easing(t);

        public static Vector3 Interpolate(Easing easing, Vector3 start, Vector3 end, float t) => start + (end - start) * easing(t);

        /// <summary>
        /// The height of an arc peaking at height halfway: 0 at both ends.
        /// </summary>
        public static float ParabolicHeight(float height, float t) => 4f * height * t * (1f - t);

        public void Reset(float setDuration)
        {
            duration = setDuration;
            elapsed = 0f;
        }

        /// <summary>
        /// Advances by deltaTime, stopping at the end, and gives the position there.
        /// </summary>
        public Vector3 Update(Easing easing, Vector3 start, Vector3 end, float deltaTime)
        {
            elapsed = Mathf.Min(elapsed + deltaTime, duration);
            return Interpolate(easing, start, end, GetPercentCompleted());
        }

        public bool IsCompleted() => elapsed >= duration;

        public float GetPercentCompleted() => duration > 0f ? elapsed / duration : 1f;

        public float GetPercentRemaining() => 1f - GetPercentCompleted();
    }
}
