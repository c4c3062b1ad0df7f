// Stand-in for UnityEngine.Color (the engine is not rebuilt): the colour arithmetic the timeline tracks and effects call, computed as Unity does.
using System;

namespace UnityEngine
{
    public partial struct Color : IEquatable<Color>
    {
        public static Color black => new Color(0, 0, 0, 1);

        public static Color operator +(Color a, Color b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
        public static Color operator -(Color a, Color b) => new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a);
        public static Color operator *(Color a, float b) => new Color(a.r * b, a.g * b, a.b * b, a.a * b);
        /// <summary>
        /// This stub tests exact equality on each channel, whereas Unity's operator compares the
        /// colours as Vector4 values, within a small tolerance.
        /// </summary>
        public static bool operator ==(Color a, Color b) => a.Equals(b);
        public static bool operator !=(Color a, Color b) => !a.Equals(b);

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return a + (b - a) * t;
        }

        public bool Equals(Color other) => r == other.r && g == other.g && b == other.b && a == other.a;
        public override bool Equals(object obj) => obj is Color other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);
    }
}
