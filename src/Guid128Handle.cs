/*
 * Holds a 32-digit hex guid as four uint words, so that comparing or hashing it touches four
 * integers and no string. Parsing splits the text into four 8-digit groups. The all-zero value
 * marks the invalid handle, and any text that fails to parse also yields it. ToString writes the
 * words back as 32 lower-case digits.
 */
using System;
using System.Globalization;

namespace LansaLix
{
    /// <summary>
    /// An asset guid (32 hex digits) as four words, cheap to compare and hash. The all-zero value,
    /// also what an empty or malformed guid gives, is invalid.
    /// </summary>
    [Serializable]
    public struct Guid128Handle : IEquatable<Guid128Handle>
    {
        public static readonly Guid128Handle Invalid = default;

        private uint a;
        private uint b;
        private uint c;
        private uint d;

        public Guid128Handle(uint a, uint b, uint c, uint d)
        {
            this.a = a;
            this.b = b;
            this.c = c;
            this.d = d;
        }

        public Guid128Handle(string guid)
        {
            // The words start at zero so that any failure below leaves the handle invalid.
            a = b = c = d = 0;
            // HexNumber also takes upper-case digits and surrounding spaces within a group. For
            // example, a group of "0000000a" gives the value 10.
            if (guid != null && guid.Length == 32 &&
                uint.TryParse(guid.Substring(0, 8), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint pa) &&
                uint.TryParse(guid.Substring(8, 8), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint pb) &&
                uint.TryParse(guid.Substring(16, 8), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint pc) &&
                uint.TryParse(guid.Substring(24, 8), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint pd))
            {
                // The words are assigned only after all four groups parse. A bad group anywhere
                // leaves the whole handle invalid, never partly set.
                a = pa;
                b = pb;
                c = pc;
                d = pd;
            }
        }

        public bool IsValid => (a | b | c | d) != 0;

        public void Invalidate()
        {
            // Overwrites all four words at once with zero.
            this = Invalid;
        }

        /// <summary>
        /// Any string converts without a cast, so a malformed literal quietly becomes an invalid
        /// handle.
        /// </summary>
        public static implicit operator Guid128Handle(string guid) => new Guid128Handle(guid);

        public bool Equals(Guid128Handle other) => a == other.a && b == other.b && c == other.c && d == other.d;
        public override bool Equals(object obj) => obj is Guid128Handle other && Equals(other);
        /// <summary>
        /// System.HashCode is seeded per process, so hash values change between runs and must not
        /// be saved.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(a, b, c, d);
        public static bool operator ==(Guid128Handle x, Guid128Handle y) => x.Equals(y);
        public static bool operator !=(Guid128Handle x, Guid128Handle y) => !x.Equals(y);

        /// <summary>
        /// The guid as written in the data, lower-case hex.
        /// </summary>
        public override string ToString() => $"{a:x8}{b:x8}{c:x8}{d:x8}";
    }
}
