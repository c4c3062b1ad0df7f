// Stand-in for UnityEngine.Transform (the engine is not rebuilt): the parent and children of a transform; positions stay as set, not combined along the hierarchy.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Transform
    {
        private readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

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
