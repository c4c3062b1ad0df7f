using FixedPointy;
using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// Fixed-point positions to and from Unity's: the board's plane is Unity's ground plane, so a
    /// board position (x, y) is the world position (x, 0, y).
    /// </summary>
    public static class FixedPointyUnityExtensions
    {
        public static Vector3 FixVec2ToVector3(this FixVec2 value) => new Vector3(value.X.ToFloat(), 0f, value.Y.ToFloat());

        public static FixVec2 ToFixVec2(this Vector3 value) => new FixVec2(new Fix(value.x), new Fix(value.z));

        public static Vector3 ToVector3(this FixVec3 value) => new Vector3(value.X.ToFloat(), value.Y.ToFloat(), value.Z.ToFloat());

        public static FixVec3 ToFixVec3(this Vector3 value) => new FixVec3(new Fix(value.x), new Fix(value.y), new Fix(value.z));
    }
}
