using UnityEngine;

namespace LansaLix.FxUtils
{
    /// <summary>
    /// A path from start to end that bounces: count arcs, each scale times as high as the last.
    /// </summary>
    public static class BouncyCurve
    {
        public static Vector3 Lerp(Vector3 start, Vector3 end, int count, float bounceScale, float t)
        {
            Vector3 position = Vector3.LerpUnclamped(start, end, t);
            if (count <= 0)
            {
                return position;
            }
            float arc = Mathf.Clamp01(t) * count;
            int bounce = Mathf.Min(Mathf.FloorToInt(arc), count - 1);
            float height = (end - start).magnitude / (2f * count);
            for (int i = 0; i < bounce; i++)
            {
                height *= bounceScale;
            }
            position.y += CoreTween.ParabolicHeight(height, arc - bounce);
            return position;
        }
    }
}
