// Stand-in for UnityEngine.Transform's hierarchy (the engine is not rebuilt): a parent and ordered children; the local position, from which the world position is derived (a child set under a new parent keeps its local position); the local rotation is kept as set, apart from the world one.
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
