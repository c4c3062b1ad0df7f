using FixedPointy;

namespace LansaLix.Ares.Navigation
{
    public partial struct DtNavMeshParams
    {
        public static DtNavMeshParams Default() => new DtNavMeshParams();
    }

    public unsafe partial struct DtTileCacheParams
    {
        public static DtTileCacheParams Default() => new DtTileCacheParams();
    }

    [System.Serializable]
    public struct DtBoundingBox
    {
        public FixVec3 min;
        public FixVec3 max;

        public DtBoundingBox(FixVec3 setMin, FixVec3 setMax)
        {
            min = setMin;
            max = setMax;
        }

        /// <summary>
        /// Writes the raw values of min then max, x, y, z each; FromFile reads the same layout.
        /// </summary>
        public void ToFile(System.IO.BinaryWriter writer)
        {
            writer.Write(min.X.Raw);
            writer.Write(min.Y.Raw);
            writer.Write(min.Z.Raw);
            writer.Write(max.X.Raw);
            writer.Write(max.Y.Raw);
            writer.Write(max.Z.Raw);
        }

        public void FromFile(System.IO.BinaryReader reader)
        {
            min = new FixVec3(new Fix(reader.ReadInt32()), new Fix(reader.ReadInt32()), new Fix(reader.ReadInt32()));
            max = new FixVec3(new Fix(reader.ReadInt32()), new Fix(reader.ReadInt32()), new Fix(reader.ReadInt32()));
        }
    }

    public struct NavMeshBuildSettings
    {
        public int TileSize;
        public Fix CellSize;
        public Fix CellHeight;
    }

    public struct NavAgentSettings
    {
        public Fix Height;
        public Fix Radius;
        public Fix MaxClimb;
    }

    public struct DtBuildSettings
    {
        public int TileSize;
        public Fix CellSize;
        public Fix CellHeight;
        public Fix AgentHeight;
        public Fix AgentRadius;
        public Fix AgentMaxClimb;
    }

    /// <summary>
    /// The header at the start of a compressed tile-cache layer's data.
    /// </summary>
    public struct DtTileCacheLayerHeader
    {
        public int tx;
        public int ty;
        public int tlayer;
        public FixVec3 BMin;
        public FixVec3 BMax;
    }

    /// <summary>
    /// The header at the start of a navmesh tile's data; the vertices and polygons follow it.
    /// </summary>
    public struct DtTileHeader
    {
        public int x;
        public int y;
        public int layer;
        public int vertCount;
        public int polyCount;
        public FixVec3 BMin;
        public FixVec3 BMax;
    }

    public struct DtPoly
    {
        public byte AreaAndType;
    }

    public static class NavMeshEngine
    {
        public static int DtAlign4(int size) => (size + 3) & ~3;
    }
}
