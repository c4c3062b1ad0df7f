// Stand-in for UnityEngine's renderers (the engine is not rebuilt): a renderer's shared materials and the per-renderer copies Unity makes on first use of material or materials; a mesh renderer draws a mesh filter's mesh; a line renderer keeps its points.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Renderer : Component
    {
        private Material[] instances;

        public bool enabled { get; set; } = true;

        public Material[] sharedMaterials { get; set; } = new Material[0];

        public Material sharedMaterial
        {
            get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
            set => sharedMaterials = new[] { value };
        }

        public Material[] materials
        {
            get
            {
                if (instances == null || instances.Length != sharedMaterials.Length)
                {
                    instances = new Material[sharedMaterials.Length];
                    for (int i = 0; i < instances.Length; i++)
                    {
                        instances[i] = sharedMaterials[i] != null ? new Material(sharedMaterials[i]) : null;
                    }
                }
                return instances;
            }
        }

        public Material material
        {
            get => materials.Length > 0 ? materials[0] : null;
            set
            {
                sharedMaterial = value;
                instances = new[] { value };
            }
        }
    }

    public partial class MeshRenderer : Renderer
    {
    }

    public sealed partial class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public partial class LineRenderer : Renderer
    {
        private readonly List<Vector3> points = new List<Vector3>();

        public bool useWorldSpace { get; set; } = true;

        public void SetPosition(int index, Vector3 position)
        {
            while (points.Count <= index)
            {
                points.Add(Vector3.zero);
            }
            points[index] = position;
        }

        public Vector3 GetPosition(int index) => points[index];
    }
}
