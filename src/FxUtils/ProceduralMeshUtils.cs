using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.FxUtils
{
    /// <summary>
    /// Builds the flat meshes of targeting guides on the ground plane (x across, z along).
    /// </summary>
    public static class ProceduralMeshUtils
    {
        /// <summary>
        /// A width by height plane of xSegments by ySegments quads, centred on offset (x, z).
        /// A negative width mirrors the plane.
        /// </summary>
        public static void CreatePlane(Mesh mesh, float width, float height, int xSegments, int ySegments, Vector2 offset)
        {
            var vertices = new List<Vector3>();
            var uvs = new List<Vector2>();
            var triangles = new List<int>();
            for (int y = 0; y <= ySegments; y++)
            {
                for (int x = 0; x <= xSegments; x++)
                {
                    float u = (float)x / xSegments;
                    float v = (float)y / ySegments;
                    vertices.Add(new Vector3(offset.x + (u - 0.5f) * width, 0f, offset.y + (v - 0.5f) * height));
                    uvs.Add(new Vector2(u, v));
                }
            }
            AddQuads(triangles, xSegments, ySegments);
            Apply(mesh, vertices, uvs, triangles);
        }

        /// <summary>
        /// A ring between the two radii from startAngle to endAngle (radians, about the vertical,
        /// from forward), of angleSegments by radialSegments quads. With radialUv the texture's v
        /// runs from the inner to the outer radius; otherwise it runs along the arc.
        /// </summary>
        public static void CreateRing(Mesh mesh, float innerRadius, float outerRadius, int angleSegments, int radialSegments, float startAngle, float endAngle, bool radialUv = false)
        {
            var vertices = new List<Vector3>();
            var uvs = new List<Vector2>();
            var triangles = new List<int>();
            int rings = Mathf.Max(radialSegments, 1);
            for (int r = 0; r <= rings; r++)
            {
                float radius = Mathf.Lerp(innerRadius, outerRadius, (float)r / rings);
                for (int a = 0; a <= angleSegments; a++)
                {
                    float along = (float)a / angleSegments;
                    float angle = startAngle + (endAngle - startAngle) * along;
                    vertices.Add(new Vector3(Mathf.Sin(angle) * radius, 0f, Mathf.Cos(angle) * radius));
                    uvs.Add(radialUv ? new Vector2(along, (float)r / rings) : new Vector2((float)r / rings, along));
                }
            }
            AddQuads(triangles, angleSegments, rings);
            Apply(mesh, vertices, uvs, triangles);
        }

        private static void AddQuads(List<int> triangles, int columns, int rows)
        {
            for (int row = 0; row < rows; row++)
            {
                for (int column = 0; column < columns; column++)
                {
                    int i = row * (columns + 1) + column;
                    triangles.AddRange(new[] { i, i + columns + 1, i + 1, i + 1, i + columns + 1, i + columns + 2 });
                }
            }
        }

        private static void Apply(Mesh mesh, List<Vector3> vertices, List<Vector2> uvs, List<int> triangles)
        {
            mesh.Clear();
            mesh.vertices = vertices.ToArray();
            mesh.uv = uvs.ToArray();
            mesh.triangles = triangles.ToArray();
        }
    }
}
