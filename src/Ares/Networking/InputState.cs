using System.IO;
using FixedPointy;

namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// A player's input for one command frame: the direction they move in, each axis from -1 to 1.
    /// </summary>
    public struct InputState
    {
        public FixVec2 moveDirection;

        public bool IsValid()
        {
            return FixMath.Abs(moveDirection.X) <= Fix.One && FixMath.Abs(moveDirection.Y) <= Fix.One;
        }

        public void Write(BinaryWriter writer)
        {
            writer.Write(moveDirection.X.Raw);
            writer.Write(moveDirection.Y.Raw);
        }

        public static InputState Read(BinaryReader reader)
        {
            return new InputState { moveDirection = new FixVec2(new Fix(reader.ReadInt32()), new Fix(reader.ReadInt32())) };
        }
    }
}
