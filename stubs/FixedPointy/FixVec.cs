// Stand-in for the FixedPointy library's vectors, written from this project's callers.
using System;

namespace FixedPointy
{
    [Serializable]
    public partial struct FixVec2 : IEquatable<FixVec2>
    {
        public static readonly FixVec2 Zero = new FixVec2(Fix.Zero, Fix.Zero);
        public static readonly FixVec2 UnitX = new FixVec2(Fix.One, Fix.Zero);
        public static readonly FixVec2 UnitY = new FixVec2(Fix.Zero, Fix.One);

        public Fix X;
        public Fix Y;

        public FixVec2(Fix x, Fix y)
        {
            X = x;
            Y = y;
        }

        public static FixVec2 operator +(FixVec2 a, FixVec2 b) => new FixVec2(a.X + b.X, a.Y + b.Y);
        public static FixVec2 operator -(FixVec2 a, FixVec2 b) => new FixVec2(a.X - b.X, a.Y - b.Y);
        public static FixVec2 operator -(FixVec2 a) => new FixVec2(-a.X, -a.Y);
        public static FixVec2 operator *(FixVec2 a, Fix b) => new FixVec2(a.X * b, a.Y * b);

        public Fix GetSqrMagnitude() => X * X + Y * Y;

        public static bool operator ==(FixVec2 a, FixVec2 b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(FixVec2 a, FixVec2 b) => !(a == b);

        /// <summary>The length, rounded down to the smallest step.</summary>
        public Fix GetMagnitude()
        {
            ulong squared = (ulong)((long)X.Raw * X.Raw) + (ulong)((long)Y.Raw * Y.Raw);
            ulong root = (ulong)Math.Sqrt(squared);
            while (root * root > squared)
                root--;
            while ((root + 1) * (root + 1) <= squared)
                root++;
            return new Fix((int)root);
        }

        /// <summary>The vector of length 1 in the same direction; the zero vector stays zero.</summary>
        public FixVec2 Normalize()
        {
            Fix magnitude = GetMagnitude();
            return magnitude == Fix.Zero ? Zero : new FixVec2(X / magnitude, Y / magnitude);
        }

        public bool Equals(FixVec2 other) => this == other;
        public override bool Equals(object obj) => obj is FixVec2 other && this == other;
        public override int GetHashCode() => (X.Raw * 397) ^ Y.Raw;
        public override string ToString() => $"({X}, {Y})";
    }

    [Serializable]
    public struct FixVec3 : IEquatable<FixVec3>
    {
        public Fix X;
        public Fix Y;
        public Fix Z;

        public FixVec3(Fix x, Fix y, Fix z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Fix GetMagnitude() => new Fix((float)Math.Sqrt((double)X * (double)X + (double)Y * (double)Y + (double)Z * (double)Z));

        public static bool operator ==(FixVec3 a, FixVec3 b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(FixVec3 a, FixVec3 b) => !(a == b);

        public bool Equals(FixVec3 other) => this == other;
        public override bool Equals(object obj) => obj is FixVec3 other && this == other;
        public override int GetHashCode() => (((X.Raw * 397) ^ Y.Raw) * 397) ^ Z.Raw;
        public override string ToString() => $"({X}, {Y}, {Z})";
    }
}
