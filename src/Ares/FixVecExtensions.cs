using FixedPointy;

namespace LansaLix.Ares
{
    public static class FixVecExtensions
    {
        /// <summary>
        /// A point of the world's ground plane in 3D: x stays, y becomes z, at height 0.
        /// </summary>
        public static FixVec3 ToFixVec3(this FixVec2 value)
        {
            return new FixVec3(value.X, Fix.Zero, value.Y);
        }
    }
}
