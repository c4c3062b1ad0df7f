/*
 * These tests build nav-mesh tiles by hand as raw bytes: a tile header, room for one vertex and
 * one polygon whose area byte is set. One test writes a tile set to a stream and reads it back.
 * The other checks that AppendStats counts polygon areas and skips a tile whose header claims more
 * polygons than its bytes hold.
 */
using System.IO;
using FixedPointy;
using LansaLix.Ares.Navigation;
using Unity.Mathematics;
using Xunit;

namespace Ares.Tests
{
    public class NavigationTests
    {
        private static unsafe NavMeshTile MakeTile(int x, int y, byte area)
        {
            // Vertices start at the header size rounded up to a multiple of 4; 12 bytes follow for
            // the one counted vertex, then one DtPoly whose area is written.
            int vertsOffset = NavMeshEngine.DtAlign4(sizeof(DtTileHeader));
            var data = new byte[vertsOffset + 12 + sizeof(DtPoly)];
            fixed (byte* ptr = data)
            {
                var header = (DtTileHeader*)ptr;
                header->x = x;
                header->y = y;
                header->vertCount = 1;
                header->polyCount = 1;
                ((DtPoly*)(ptr + vertsOffset + 12))->AreaAndType = area;
            }
            // Only Data is set, and the tile's Location and Coord are read from the header's x and
            // y: tile (1, 0) is keyed as int3(1, 0, 0) with Coord (1, 0).
            return new NavMeshTile { Data = data };
        }

        [Fact]
        public void ATileSetWrittenToAFileReadsBackWithItsHeaderAndTiles()
        {
            var set = new NavMeshTileSet();
            set.geomBounds = new DtBoundingBox(new FixVec3((Fix)1, (Fix)2, (Fix)3), new FixVec3((Fix)40, (Fix)50, (Fix)60));
            foreach (var tile in new[] { MakeTile(0, 0, 1), MakeTile(1, 0, 2) })
                set.Add(tile.Location, tile);

            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            // The set header is written first and then each tile, so the reader must take the
            // header and then read exactly numTiles tiles in that order.
            set.GetSetHeader().ToFile(writer);
            foreach (var tile in set.Values)
                tile.ToFile(writer);

            stream.Position = 0;
            var reader = new BinaryReader(stream);
            var header = new NavMeshTileSetHeader();
            header.FromFile(reader);
            var read = new NavMeshTileSet();
            for (int i = 0; i < header.numTiles; i++)
            {
                var tile = new NavMeshTile();
                tile.FromFile(reader);
                read.Add(tile.Location, tile);
            }

            Assert.True(header.IsValidFormat());
            Assert.Equal(set.geomBounds.min, header.geomBounds.min);
            Assert.Equal(set.geomBounds.max, header.geomBounds.max);
            Assert.Equal(2, read.Count);
            Assert.Equal(set[new int3(1, 0, 0)].Data, read[new int3(1, 0, 0)].Data);
            Assert.Equal(new int2(1, 0), read[new int3(1, 0, 0)].Coord);
        }

        [Fact]
        public void TileStatsCountPolygonAreasAndSkipTilesWhoseCountsOverrunTheData()
        {
            var stats = new System.Collections.Generic.Dictionary<byte, int>();
            MakeTile(0, 0, 7).AppendStats(stats);
            MakeTile(1, 0, 7).AppendStats(stats);
            var broken = MakeTile(2, 0, 9);
            unsafe
            {
                // A polygon count of 1000 overruns the data, which holds one polygon, so this
                // tile's area 9 must not be counted; the two sound tiles give area 7 a count of 2.
                fixed (byte* ptr = broken.Data)
                    ((DtTileHeader*)ptr)->polyCount = 1000;
            }
            broken.AppendStats(stats);

            Assert.Equal(2, stats[7]);
            Assert.False(stats.ContainsKey(9));
        }
    }
}
