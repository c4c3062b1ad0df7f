// Stand-in for UnityEngine.Transform's hierarchy (the engine is not rebuilt): a parent and ordered children; local and world values are kept as set, not derived from each other.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Transform
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }
    }
}
