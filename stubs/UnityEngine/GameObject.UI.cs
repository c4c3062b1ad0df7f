// Stand-in for UnityEngine.GameObject (the engine is not rebuilt): an object is active in the hierarchy when it and every parent are active; destroying it destroys its children.
namespace UnityEngine
{
    public sealed partial class GameObject
    {
        private bool isActiveSelf = true;

        public bool activeSelf => isActiveSelf;

        public bool activeInHierarchy => isActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            isActiveSelf = value;
        }

        internal void AddCopiedComponent(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        internal System.Collections.Generic.List<Component> GetAllComponents() => components;

        /// <summary>
        /// The object's children go with it.
        /// </summary>
        internal void DestroyHierarchy()
        {
            while (transform.childCount > 0)
            {
                Transform child = transform.GetChild(0);
                child.SetParent(null);
                child.gameObject.DestroyHierarchy();
            }
            transform.SetParent(null);
            DestroyComponents();
        }

        internal void RemoveComponent(Component component)
        {
            components.Remove(component);
            if (component is MonoBehaviour behaviour)
                EngineLoop.Remove(behaviour);
        }
    }
}
