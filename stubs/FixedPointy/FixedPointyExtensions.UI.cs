// Stand-in for the FixedPointy library's conversions with Unity's vectors (not rebuilt here): a 2D vector in floats and in fixed point.
using UnityEngine;

namespace FixedPointy
{
    public static partial class FixedPointyExtensions
    {
        public static Vector2 ToFloat2(this FixVec2 value) => new Vector2(value.X, value.Y);

        public static Vector2 ToVector2(this FixVec2 value) => new Vector2(value.X, value.Y);

        public static FixVec2 ToFixVec2(this Vector2 value) => new FixVec2(value.x.ToFix(), value.y.ToFix());
    }
}
