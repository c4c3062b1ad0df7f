/*
 * The seven floats are written as singles in a fixed order, position x, y and z and then rotation
 * x, y, z and w, for 28 bytes per entry.
 */
using System.IO;

namespace LansaLix.ReplaySystem
{
    /// <summary>
    /// A transform's position and rotation (a quaternion) as the replay stores them.
    /// </summary>
    public struct ReplayUnityPosRot : IReplayEntry
    {
        public float posX, posY, posZ;
        public float rotX, rotY, rotZ, rotW;

        public void WriteToReplay(BinaryWriter writer)
        {
            writer.Write(posX);
            writer.Write(posY);
            writer.Write(posZ);
            writer.Write(rotX);
            writer.Write(rotY);
            writer.Write(rotZ);
            writer.Write(rotW);
        }

        public void ReadFromReplay(BinaryReader reader)
        {
            // The read order must match WriteToReplay field by field; reordering either side
            // shifts every later value.
            posX = reader.ReadSingle();
            posY = reader.ReadSingle();
            posZ = reader.ReadSingle();
            rotX = reader.ReadSingle();
            rotY = reader.ReadSingle();
            rotZ = reader.ReadSingle();
            rotW = reader.ReadSingle();
        }
    }
}
