// Stand-in for UnityEngine.Vector2 (the engine is not rebuilt): 2D vector arithmetic.
using System;

namespace UnityEngine
{
    public partial struct Vector2
    {
        public static Vector2 zero => new Vector2(0, 0);

        public float magnitude => (float)Math.Sqrt(x * x + y * y);

        /// <summary>
        /// The vector scaled to length 1; a vector too short to scale gives zero, as in Unity.
        /// </summary>
        public Vector2 normalized
        {
            get
            {
                float length = magnitude;
                return length > 1E-05f ? new Vector2(x / length, y / length) : zero;
            }
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    }
}
