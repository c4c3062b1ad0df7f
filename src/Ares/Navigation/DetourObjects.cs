/*
 * Defines the fixed-point navigation-mesh data types: parameter blocks filled from build and agent
 * settings, an axis-aligned rectangle, and tile sets. Each tile is kept as a raw byte array whose
 * leading bytes are read in place as a header struct. A tile set is a dictionary keyed by int3,
 * and its header is built from Count and geomBounds. Headers and tiles serialize themselves
 * through BinaryWriter, and each FromFile reads fields back in the same order its ToFile writes
 * them. Approximate comparisons for fixed-point scalars, vectors and bounding boxes complete the
 * file.
 */
using System.Collections.Generic;
using FixedPointy;
using Unity.Mathematics;

namespace LansaLix.Ares.Navigation
{
    #region DtNavMeshParams

    [System.Serializable]
    public partial struct DtNavMeshParams
    {
        public unsafe fixed int orig[3];    // Origin of the tile (0,0)
        public int tileWidth;               // Grid size that will hold all the tiles
        public int tileHeight;              // Grid size that will hold all the tiles
        public int maxTiles;                // Max number of tiles
        public int maxPolys;                // Max number of polygons per tile

        /// <summary>
        /// Computes the tile edge in world units as TileSize × CellSize and stores its raw
        /// fixed-point bits in both fields, so tiles are square; 32 cells of 0.5 give Fix 16,
        /// stored as its Raw value. orig, maxTiles and maxPolys are left unchanged.
        /// </summary>
        public void CopyFrom(NavMeshBuildSettings settings)
        {
            tileWidth = ((Fix)settings.TileSize * settings.CellSize).Raw;
            tileHeight = ((Fix)settings.TileSize * settings.CellSize).Raw;
        }
    }
    #endregion

    #region DtRectangle

    /// <summary>
    /// Axis-aligned rectangle where min is the Left/Top corner and max the Right/Bottom corner, so
    /// Top is the smaller Y; every other property is derived from these two vectors.
    /// </summary>
    [System.Serializable]
    public struct DtRectangle : System.IEquatable<DtRectangle>
    {
        public FixedPointy.FixVec2 min;
        public FixedPointy.FixVec2 max;

        /// <summary>
        /// The all-zero default value, which Intersection returns when there is no overlap.
        /// </summary>
        public static readonly DtRectangle Empty;

        /// <summary>
        /// Setting Left or Top moves only min, so max stays where it is and Width or Height change.
        /// Right and Bottom have no setters.
        /// </summary>
        public Fix Left
        {
            get { return min.X; }
            set { min.X = value; }
        }

        public Fix Top
        {
            get { return min.Y; }
            set { min.Y = value; }
        }

        public Fix Right
        {
            get { return max.X; }
        }

        public Fix Bottom
        {
            get { return max.Y; }
        }

        /// <summary>
        /// Setting Width or Height moves max and keeps min, the opposite of the Left and Top
        /// setters.
        /// </summary>
        public Fix Width
        {
            get { return max.X - min.X; }
            set { max.X = min.X + value; }
        }

        public Fix Height
        {
            get { return max.Y - min.Y; }
            set { max.Y = min.Y + value; }
        }
        public FixVec2 Center
        {
            get { return new FixedPointy.FixVec2(min.X + Width / (Fix)2, min.Y + Height / (Fix)2); }
        }

        public FixVec2 Size
        {
            get { return new FixedPointy.FixVec2(Width, Height); }
            set
            {
                max.X = min.X + value.X;
                max.Y = min.Y + value.Y;
            }
        }
        /// <summary>
        /// True only for the all-zero default; a zero-size rectangle away from the origin, such as
        /// (5, 5, 0, 0), is not empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return (Width == (Fix)0 && Height == (Fix)0 && min.X == (Fix)0 && min.Y == (Fix)0);
            }
        }

        /// <summary>
        /// Takes a corner plus a size, whereas the other constructor takes both corners directly.
        /// </summary>
        public DtRectangle(Fix x, Fix y, Fix width, Fix height)
        {
            min = new FixVec2(x, y);
            max = new FixVec2(x + width, y + height);
        }

        public DtRectangle(FixVec2 min, FixVec2 max)
        {
            this.min = min;
            this.max = max;
        }
        public void Offset(FixedPointy.FixVec2 amount)
        {
            Offset(amount.X, amount.Y);
        }

        public void Offset(Fix offsetX, Fix offsetY)
        {
            min.X += offsetX;
            min.Y += offsetY;
            max.X += offsetX;
            max.Y += offsetY;
        }
        /// <summary>
        /// Pushes each side outward, so the width grows by twice horizontalAmount; negative amounts
        /// shrink the rectangle.
        /// </summary>
        public void Inflate(Fix horizontalAmount, Fix verticalAmount)
        {
            min.X -= horizontalAmount;
            min.Y -= verticalAmount;
            max.X += horizontalAmount;
            max.Y += verticalAmount;
        }
        /// <summary>
        /// Half-open test: the min edges are inside and the max edges are outside, so for (0, 0,
        /// 10, 10) the point (0, 0) is contained but (10, 5) is not. Adjacent rectangles therefore
        /// never both claim a point on their shared edge.
        /// </summary>
        public bool Contains(Fix x, Fix y)
        {
            return (min.X <= x &&
                    x < Right &&
                    min.Y <= y &&
                    y < Bottom);
        }

        public bool Contains(FixVec2 coord)
        {
            bool result;
            Contains(ref coord, out result);
            return result;
        }

        public void Contains(ref FixVec2 rectQuery, out bool result)
        {
            result = min.X <= rectQuery.X &&
                     rectQuery.X < Right &&
                     min.Y <= rectQuery.Y &&
                     rectQuery.Y < Bottom;
        }

        public bool Contains(DtRectangle rectQuery)
        {
            bool result;
            Contains(ref rectQuery, out result);
            return result;
        }
        /// <summary>
        /// Rectangle containment is inclusive on all four edges, unlike the point test, so a
        /// rectangle contains itself.
        /// </summary>
        public void Contains(ref DtRectangle rectQuery, out bool result)
        {
            result = min.X <= rectQuery.Left &&
                     rectQuery.Right <= Right &&
                     min.Y <= rectQuery.Top &&
                     rectQuery.Bottom <= Bottom;
        }

        public bool Contains(int2 coord)
        {
            return Contains((Fix)coord.x, (Fix)coord.y);
        }

        public bool Intersects(DtRectangle rectQuery)
        {
            bool result;
            Intersects(ref rectQuery, out result);
            return result;
        }
        /// <summary>
        /// Uses strict comparisons, so rectangles that only touch along an edge do not intersect.
        /// </summary>
        public void Intersects(ref DtRectangle rectQuery, out bool result)
        {
            result = (rectQuery.Left < Right) && (Left < rectQuery.Right) && (rectQuery.Top < Bottom) && (Top < rectQuery.Bottom);
        }
        public static DtRectangle Intersection(DtRectangle rect1, DtRectangle rect2)
        {
            DtRectangle result;
            Intersection(ref rect1, ref rect2, out result);
            return result;
        }

        /// <summary>
        /// The overlap runs from the larger of the two min corners to the smaller of the two max
        /// corners; for (0, 0, 10, 10) and (5, 5, 10, 10) that gives (5, 5, 5, 5). Without positive
        /// width and height, including edge-only contact, result is Empty and false is returned.
        /// </summary>
        public static bool Intersection(ref DtRectangle rect1, ref DtRectangle rect2, out DtRectangle result)
        {
            var x = rect1.min.X > rect2.min.X ? rect1.min.X : rect2.min.X;
            var y = rect1.min.Y > rect2.min.Y ? rect1.min.Y : rect2.min.Y;
            var right = rect1.Right < rect2.Right ? rect1.Right : rect2.Right;
            var bottom = rect1.Bottom < rect2.Bottom ? rect1.Bottom : rect2.Bottom;

            if (right > x && bottom > y)
            {
                result = new DtRectangle(x, y, right - x, bottom - y);
                return true;
            }

            result = Empty;
            return false;
        }

        /// <summary>
        /// The point becomes a 1×1 rectangle, so under the half-open Contains the merged rectangle
        /// contains that point. Merging (0, 0, 2, 2) with (5, 1) gives (0, 0, 6, 2).
        /// </summary>
        public static DtRectangle Merge(DtRectangle rectangle, int2 point)
        {
            DtRectangle pointAsRect = new DtRectangle((Fix)point.x, (Fix)point.y, (Fix)1, (Fix)1);
            DtRectangle result;
            Merge(ref rectangle, ref pointAsRect, out result);
            return result;
        }

        public static DtRectangle Merge(DtRectangle rect1, DtRectangle rect2)
        {
            DtRectangle result;
            Merge(ref rect1, ref rect2, out result);
            return result;
        }

        /// <summary>
        /// Bounding union of both rectangles. Empty gets no special treatment, so merging with the
        /// default rectangle stretches the result to include the origin.
        /// </summary>
        public static void Merge(ref DtRectangle rect1, ref DtRectangle rect2, out DtRectangle result)
        {
            Fix x = FixedPointy.FixMath.Min(rect1.Left, rect2.Left);
            Fix right = FixedPointy.FixMath.Max(rect1.Right, rect2.Right);
            Fix y = FixedPointy.FixMath.Min(rect1.Top, rect2.Top);
            Fix bot = FixedPointy.FixMath.Max(rect1.Bottom, rect2.Bottom);
            result = new DtRectangle(x, y, right - x, bot - y);
        }
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            // The exact-type check means only a boxed DtRectangle can compare equal.
            return obj.GetType() == typeof(DtRectangle) && Equals((DtRectangle)obj);
        }

        /// <summary>
        /// Comparing Left, Top, Width and Height amounts to comparing min and max, because Width
        /// and Height are differences from min.
        /// </summary>
        public bool Equals(DtRectangle other)
        {
            return other.Left == Left && other.Top == Top && other.Width == Width && other.Height == Height;
        }
        /// <summary>
        /// Mixes the same four values that Equals compares, multiplying by 397 between steps.
        /// unchecked lets overflow wrap instead of throwing, and equal rectangles always hash
        /// alike.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (((min.X.Raw * 397) ^ min.Y.Raw) * 397);
                hashCode = (hashCode ^ Width.Raw) * 397 ^ Height.Raw;
                return hashCode;
            }
        }

        public static bool operator ==(DtRectangle left, DtRectangle right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(DtRectangle left, DtRectangle right)
        {
            return !(left == right);
        }

        public override string ToString()
        {
            return string.Format("X:{0} Y:{1} Width:{2} Height:{3}", new object[] { min.X, min.Y, Width, Height });
        }
    }

    #endregion

    #region DtTileCacheParams

    [System.Serializable]
    public unsafe partial struct DtTileCacheParams
    {
        public fixed int orig[3];       //!< Origin of the tile cache. [(x, y, z)]
        public int cs;                  //!< Grid size. [Unit: FP]
        public int ch;                  //!< Grid height. [Unit: FP]
        public int width;               //!< Grid width [Unit: Voxels]
        public int height;              //!< Grid height [Unit: Voxels]
        public int walkableHeight;      //!< Agent height. [Unit: FP]
        public int walkableRadius;      //!< Agent radius. [Unit: FP]
        public int walkableClimb;       //!< Maximum height between grid cells the agent can climb. [Unit: FP]
        public int maxSimplificationError;    //!< Maximum distance a simplified contour's border edges should deviate  the original raw contour. [Limit: >=0] [Unit: FP]
        public int maxTiles;            //!< Maximum number of tiles the tile cache should contain.
        public int maxObstacles;        //!< Maximum number of obstacles the tile cache should contain.

        /// <summary>
        /// Cell size and height are stored as raw fixed-point bits. width and height are set to
        /// TileSize, a count of voxels rather than world units.
        /// </summary>
        public void CopyFrom(NavMeshBuildSettings settings)
        {
            cs = settings.CellSize.Raw;
            ch = settings.CellHeight.Raw;
            width = settings.TileSize;
            height = settings.TileSize;
        }

        /// <summary>
        /// Agent dimensions are stored as raw fixed-point bits. The grid fields are untouched, so
        /// this overload and the build-settings one can be applied in either order.
        /// </summary>
        public void CopyFrom(NavAgentSettings settings)
        {
            walkableHeight = settings.Height.Raw;
            walkableRadius = settings.Radius.Raw;
            walkableClimb = settings.MaxClimb.Raw;
        }

        /// <summary>
        /// Sets from one object what the NavMeshBuildSettings and NavAgentSettings overloads set
        /// together. No CopyFrom sets orig, maxSimplificationError, maxTiles or maxObstacles.
        /// </summary>
        public void CopyFrom(DtBuildSettings settings)
        {
            cs = settings.CellSize.Raw;
            ch = settings.CellHeight.Raw;
            width = settings.TileSize;
            height = settings.TileSize;
            walkableHeight = settings.AgentHeight.Raw;
            walkableRadius = settings.AgentRadius.Raw;
            walkableClimb = settings.AgentMaxClimb.Raw;
        }
    }

    #endregion DtTileCacheParams

    [System.Serializable]
    public struct NavMeshCachedTileSetHeader
    {
        public int magic;           // Magic number, used to identify the data.
        public int version;         // Version number of the data.
        public int numTiles;        // Number of tiles in the data.
        public DtNavMeshParams nmParams;
        public DtTileCacheParams tcParams;
        public DtBoundingBox geomBounds;

        /// <summary>
        /// Packs four characters into one int, with the first character in the most significant
        /// byte, to give this header type its own magic value.
        /// </summary>
        public static int FormatId
        {
            //  Format TSET (Tile Cache Set)
            get { return ('T' << 24) | ('S' << 16) | ('E' << 8) | 'T'; }
        }

        /// <summary>
        /// numTiles starts at 0 and geomBounds at its default; GetTileSetHeader fills both in
        /// afterwards.
        /// </summary>
        public static NavMeshCachedTileSetHeader Default()
        {
            return new NavMeshCachedTileSetHeader
            {
                magic = FormatId,
                version = 1,
                nmParams = DtNavMeshParams.Default(),
                tcParams = DtTileCacheParams.Default()
            };
        }

        /// <summary>
        /// Writes magic, version and numTiles as 32-bit ints, then the bounds. nmParams and
        /// tcParams are not written, so FromFile leaves them as they were.
        /// </summary>
        public void ToFile(System.IO.BinaryWriter writer)
        {
            writer.Write(magic);
            writer.Write(version);
            writer.Write(numTiles);
            geomBounds.ToFile(writer);
        }

        /// <summary>
        /// Reads in exactly the order ToFile writes; check IsValidFormat before relying on
        /// numTiles.
        /// </summary>
        public void FromFile(System.IO.BinaryReader reader)
        {
            magic = reader.ReadInt32();
            version = reader.ReadInt32();
            numTiles = reader.ReadInt32();
            geomBounds.FromFile(reader);
        }

        /// <summary>
        /// Accepts version 1 only, so data with any other version fails even when the magic
        /// matches; IsFormat checks the magic alone.
        /// </summary>
        public bool IsValidFormat()
        {
            return magic == FormatId && version == 1;
        }

        public bool IsFormat(int formatID)
        {
            return magic == formatID;
        }
    }

    /// <summary>
    /// Same layout and rules as the cached-tile header, with its own magic value so IsFormat can
    /// tell the two kinds of data apart.
    /// </summary>
    [System.Serializable]
    public struct NavMeshTileSetHeader
    {
        public int magic;           // Magic number, used to identify the data.
        public int version;         // Version number of the data.
        public int numTiles;        // Number of tiles in the data.
        public DtNavMeshParams dtParams;
        public DtBoundingBox geomBounds;

        public static int FormatId
        {
            //  Format MSET (Nav Mesh Set)
            get { return ('M' << 24) | ('S' << 16) | ('E' << 8) | 'T'; }
        }

        public static NavMeshTileSetHeader Default()
        {
            return new NavMeshTileSetHeader
            {
                magic = FormatId,
                version = 1,
                dtParams = DtNavMeshParams.Default()
            };
        }

        /// <summary>
        /// As with the cached header, dtParams is not among the written fields.
        /// </summary>
        public void ToFile(System.IO.BinaryWriter writer)
        {
            writer.Write(magic);
            writer.Write(version);
            writer.Write(numTiles);
            geomBounds.ToFile(writer);
        }

        public void FromFile(System.IO.BinaryReader reader)
        {
            magic = reader.ReadInt32();
            version = reader.ReadInt32();
            numTiles = reader.ReadInt32();
            geomBounds.FromFile(reader);
        }

        public bool IsValidFormat()
        {
            return magic == FormatId && version == 1;
        }

        public bool IsFormat(int formatID)
        {
            return magic == formatID;
        }
    }

    /// <summary>
    /// Cached tiles keyed by int3. The key is whatever the caller inserts, and nothing here checks
    /// it against a tile's Location.
    /// </summary>
    public class NavMeshCachedTileSet : Dictionary<int3, NavMeshCachedTile>
    {
        public DtBoundingBox geomBounds;

        public NavMeshCachedTileSet() : base() { }
        public NavMeshCachedTileSet(int capacity) : base(capacity) { }

        /// <summary>
        /// numTiles reflects Count at the moment of the call, so take the header only after the set
        /// is filled.
        /// </summary>
        public NavMeshCachedTileSetHeader GetTileSetHeader()
        {
            NavMeshCachedTileSetHeader result = NavMeshCachedTileSetHeader.Default();
            result.numTiles = base.Count;
            result.geomBounds = geomBounds;
            return result;
        }

        public void ReportTileGeometry()
        {
            foreach (var tile in base.Values)
            {
                tile.ReportTileGeometry();
            }
        }
    }
    /// <summary>
    /// Wraps one tile's raw bytes. Each property pins Data and reads the DtTileCacheLayerHeader at
    /// its start, with no length check, so Data must hold a full header before any property is
    /// read.
    /// </summary>
    public class NavMeshCachedTile
    {
        public unsafe int2 Coord
        {
            get
            {
                fixed (byte* ptr = Data)
                {
                    DtTileCacheLayerHeader* header = (DtTileCacheLayerHeader*)ptr;
                    return new int2(header->tx, header->ty);
                }
            }
        }

        public unsafe int Layer
        {
            get
            {
                fixed (byte* ptr = Data)
                {
                    DtTileCacheLayerHeader* header = (DtTileCacheLayerHeader*)ptr;
                    return header->tlayer;
                }
            }
        }

        public unsafe int3 Location
        {
            get
            {
                fixed (byte* ptr = Data)
                {
                    DtTileCacheLayerHeader* header = (DtTileCacheLayerHeader*)ptr;
                    return new int3(header->tx, header->ty, header->tlayer);
                }
            }
        }

        public unsafe FixedPointy.FixVec3 BMin
        {
            get
            {
                fixed (byte* ptr = Data)
                {
                    DtTileCacheLayerHeader* header = (DtTileCacheLayerHeader*)ptr;
                    return header->BMin;
                }
            }
        }

        public unsafe FixedPointy.FixVec3 BMax
        {
            get
            {
                fixed (byte* ptr = Data)
                {
                    DtTileCacheLayerHeader* header = (DtTileCacheLayerHeader*)ptr;
                    return header->BMax;
                }
            }
        }

        /// <summary>
        /// Unlike the property getters, returns silently when Data is null or shorter than the
        /// header. Coord in the message pins Data again on its own.
        /// </summary>
        public unsafe void ReportTileGeometry()
        {
            if (Data == null || Data.Length < sizeof(DtTileCacheLayerHeader))
            {
                return;
            }
            fixed (byte* ptr = Data)
            {
                DtTileCacheLayerHeader* header = (DtTileCacheLayerHeader*)ptr;
                Log.Info(LogGroups.GameData, $"[NavMeshCachedTileSet] Tile ( {Coord} ): bmin={header->BMin}  bmax={header->BMax}");
            }
        }

        public byte[] Data;

        /// <summary>
        /// Writes a 32-bit length prefix and then the bytes, so FromFile knows how many to read.
        /// </summary>
        public void ToFile(System.IO.BinaryWriter writer)
        {
            writer.Write(Data.Length);
            writer.Write(Data, 0, Data.Length);
        }

        /// <summary>
        /// BinaryReader.ReadBytes returns fewer bytes than requested if the stream ends early, so
        /// Data can be shorter than the prefix says.
        /// </summary>
        public void FromFile(System.IO.BinaryReader reader)
        {
            int datalen = reader.ReadInt32();
            Data = reader.ReadBytes(datalen);
        }
    }

    /// <summary>
    /// Same role as NavMeshCachedTileSet, but for built tiles whose data starts with a
    /// DtTileHeader.
    /// </summary>
    public class NavMeshTileSet : Dictionary<int3, NavMeshTile>
    {
        public DtBoundingBox geomBounds;

        public NavMeshTileSet() : base() { }
        public NavMeshTileSet(int capacity) : base(capacity) { }

        public NavMeshTileSetHeader GetSetHeader()
        {
            NavMeshTileSetHeader result = NavMeshTileSetHeader.Default();
            result.numTiles = base.Count;
            result.geomBounds = geomBounds;
            return result;
        }

        public void ReportTileGeometry()
        {
            foreach (var tile in base.Values)
            {
                tile.ReportTileGeometry();
            }
        }
    }
    /// <summary>
    /// Built tile data read in place as a DtTileHeader. Equality and hashing use only Coord, so
    /// tiles at the same x and y but on different layers or with different contents count as equal.
    /// </summary>
    public class NavMeshTile : System.IEquatable<NavMeshTile>
    {
        public unsafe int2 Coord
        {
            get
            {
                fixed (byte* ptr = Data)
                {
                    DtTileHeader* header = (DtTileHeader*)ptr;
                    return new int2(header->x, header->y);
                }
            }
        }

        public unsafe int3 Location
        {
            get
            {
                fixed (byte* ptr = Data)
                {
                    DtTileHeader* header = (DtTileHeader*)ptr;
                    return new int3(header->x, header->y, header->layer);
                }
            }
        }

        public unsafe FixedPointy.FixVec3 BMin
        {
            get
            {
                fixed (byte* ptr = Data)
                {
                    DtTileHeader* header = (DtTileHeader*)ptr;
                    return header->BMin;
                }
            }
        }

        public unsafe FixedPointy.FixVec3 BMax
        {
            get
            {
                fixed (byte* ptr = Data)
                {
                    DtTileHeader* header = (DtTileHeader*)ptr;
                    return header->BMax;
                }
            }
        }

        /// <summary>
        /// Adds polygon counts per AreaAndType byte to stats. The layout walked is the header, then
        /// vertCount 12-byte vertices, then polyCount DtPoly records, with the first two blocks
        /// sized through NavMeshEngine.DtAlign4. Nothing is counted when the tile has zero vertices
        /// or any bounds check fails.
        /// </summary>
        public unsafe void AppendStats(Dictionary<byte, int> stats)
        {
            if (Data == null || Data.Length < sizeof(DtTileHeader))
            {
                return;
            }
            fixed (byte* ptr = Data)
            {
                DtTileHeader* tileHeader = (DtTileHeader*)ptr;
                if (tileHeader->vertCount == 0)
                {
                    return;
                }

                int vertsOffset = NavMeshEngine.DtAlign4(sizeof(DtTileHeader));
                // 12L forces long arithmetic so a huge count cannot wrap past Data.Length. Once
                // this passes, vertCount is at most Data.Length / 12, so the int product on the
                // next line cannot overflow.
                if (tileHeader->vertCount < 0 || vertsOffset + 12L * tileHeader->vertCount > Data.Length)
                {
                    return;
                }
                int vertsAlignedLength = NavMeshEngine.DtAlign4(12 * tileHeader->vertCount);
                if (tileHeader->polyCount < 0 ||
                    (long)vertsOffset + vertsAlignedLength + (long)tileHeader->polyCount * sizeof(DtPoly) > Data.Length)
                {
                    return;
                }
                var verts = (Unity.Mathematics.float3*)(ptr + vertsOffset);
                var polys = (DtPoly*)(ptr + vertsOffset + vertsAlignedLength);
                for (int polyIdx = 0; polyIdx < tileHeader->polyCount; polyIdx++)
                {
                    DtPoly p = polys[polyIdx];
                    // A first sighting stores 0 and the increment below makes it 1. Counts already
                    // in stats, for example from other tiles, are added to rather than reset.
                    if (!stats.TryGetValue(p.AreaAndType, out _))
                    {
                        stats[p.AreaAndType] = 0;
                    }
                    stats[p.AreaAndType]++;
                }

            }
        }
        /// <summary>
        /// Logs the vertex and polygon counts only after confirming Data holds a full header.
        /// </summary>
        public unsafe void ReportTileGeometry()
        {
            if (Data == null || Data.Length < sizeof(DtTileHeader))
            {
                return;
            }
            fixed (byte* ptr = Data)
            {
                DtTileHeader* tileHeader = (DtTileHeader*)ptr;
                Log.Info(LogGroups.GameData, $"[NavMeshTileSet] Tile {Coord}: {tileHeader->vertCount} Vert(s) {tileHeader->polyCount} Poly(s)");
            }
        }

        /// <summary>
        /// Logs the counts and then every vertex, checking only that the vertex block fits inside
        /// Data.
        /// </summary>
        public unsafe void ReportTileGeometryVerbose()
        {
            if (Data == null || Data.Length < sizeof(DtTileHeader))
            {
                return;
            }
            fixed (byte* ptr = Data)
            {
                DtTileHeader* tileHeader = (DtTileHeader*)ptr;
                Log.Info(LogGroups.GameData, $"[NavMeshTileSet] Tile {Coord}: {tileHeader->vertCount} Vert(s) {tileHeader->polyCount} Poly(s)");
                if (tileHeader->vertCount == 0)
                {
                    return;
                }

                int vertsOffset = NavMeshEngine.DtAlign4(sizeof(DtTileHeader));
                if (tileHeader->vertCount < 0 || vertsOffset + 12L * tileHeader->vertCount > Data.Length)
                {
                    return;
                }
                int vertsAlignedLength = NavMeshEngine.DtAlign4(12 * tileHeader->vertCount);
                var verts = (Unity.Mathematics.float3*)(ptr + vertsOffset);
                var polys = (DtPoly*)(ptr + vertsOffset + vertsAlignedLength);
                for (int i = 0; i < tileHeader->vertCount; i++)
                {
                    Log.Info(LogGroups.GameData, $"[NavMeshTileSet]         : Vert {i} = {verts[i]}");
                }

            }
        }

        public byte[] Data;

        public void ToFile(System.IO.BinaryWriter writer)
        {
            writer.Write(Data.Length);
            writer.Write(Data, 0, Data.Length);
        }

        public void FromFile(System.IO.BinaryReader reader)
        {
            int datalen = reader.ReadInt32();
            Data = reader.ReadBytes(datalen);
        }

        public bool Equals(NavMeshTile other)
        {
            var self = Coord;
            var o = other.Coord;
            return self.Equals(o);
        }

        /// <summary>
        /// Hashes the same Coord that Equals compares, so equal tiles always produce equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)math.hash(Coord);
        }
    }


    /// <summary>
    /// Pairs a tile's 2D coordinate with its bounding box.
    /// </summary>
    public struct NavMeshTileBounds
    {
        public int2 Coord;
        public DtBoundingBox Bounds;

        public NavMeshTileBounds(int2 coord, DtBoundingBox bounds)
        {
            Coord = coord; Bounds = bounds;
        }
    }
}

namespace LansaLix.Ares.Navigation
{
    public static class NavExtensions
    {
        // Summary: Returns a value indicating whether the two inputs are approximately equal
        // given the absolute tolerance value.
        public static bool Approximately(Fix a, Fix b)
        {
            // The tolerance is the larger of a relative term, Fix.Epsilon times the bigger
            // magnitude, and a floor of eight Epsilon, and the difference must be strictly below
            // it. Near zero the floor governs: with a = 0, b = 7 Epsilon counts as equal and b = 8
            // Epsilon does not.
            return FixedPointy.FixMath.Abs(b - a) < FixedPointy.FixMath.Max(Fix.Epsilon * FixedPointy.FixMath.Max(FixedPointy.FixMath.Abs(a), FixedPointy.FixMath.Abs(b)), Epsilon * (Fix)8);
        }
        /// <summary>
        /// Vectors match only if every component passes the scalar test, each with a tolerance
        /// based on that component's own magnitudes.
        /// </summary>
        public static bool Approximately(this FixVec3 self, FixVec3 other)
        {
            return Approximately(self.X, other.X) && Approximately(self.Y, other.Y) && Approximately(self.Z, other.Z);
        }


        /// <summary>
        /// Boxes match when both corners match component by component.
        /// </summary>
        public static bool Approximately(this DtBoundingBox self, DtBoundingBox other)
        {
            return Approximately(self.min, other.min) && Approximately(self.max, other.max);
        }

        /// <summary>
        /// Public and mutable, so changing it moves the absolute floor used by every Approximately
        /// call.
        /// </summary>
        public static Fix Epsilon = Fix.Epsilon;
    }

}
