using LansaLix.FxUtils;
using UnityEngine;

namespace LansaLix.Ares
{
    /// <summary>
    /// A nine-sliced strip for outlines and lines: the caps keep their length, the middle
    /// stretches, so a guide can be sized to any length without stretching its ends.
    /// </summary>
    public class TextureSlicedMesh : MonoBehaviour
    {
        [SerializeField] private float capLength = 0.25f;

        /// <summary>
        /// A strip from z 0 to length, width across.
        /// </summary>
        public Mesh GenerateMesh(float width, float length)
        {
            var mesh = new Mesh();
            AdjustSize(mesh, width, length);
            return mesh;
        }

        /// <summary>
        /// Rebuilds the strip: three rows (start cap, middle, end cap); caps shrink when the strip
        /// is shorter than both.
        /// </summary>
        public void AdjustSize(Mesh mesh, float width, float length)
        {
            float cap = Mathf.Min(capLength, length / 2f);
            float[] rows = { 0f, cap, length - cap, length };
            float[] vs = { 0f, 0.25f, 0.75f, 1f };
            var vertices = new Vector3[8];
            var uvs = new Vector2[8];
            for (int row = 0; row < 4; row++)
            {
                vertices[row * 2] = new Vector3(-width / 2f, 0f, rows[row]);
                vertices[row * 2 + 1] = new Vector3(width / 2f, 0f, rows[row]);
                uvs[row * 2] = new Vector2(0f, vs[row]);
                uvs[row * 2 + 1] = new Vector2(1f, vs[row]);
            }
            var triangles = new int[18];
            for (int row = 0; row < 3; row++)
            {
                int i = row * 2;
                int t = row * 6;
                triangles[t] = i;
                triangles[t + 1] = i + 2;
                triangles[t + 2] = i + 1;
                triangles[t + 3] = i + 1;
                triangles[t + 4] = i + 2;
                triangles[t + 5] = i + 3;
            }
            mesh.Clear();
            mesh.vertices = vertices;
            mesh.uv = uvs;
            mesh.triangles = triangles;
        }
    }
}
