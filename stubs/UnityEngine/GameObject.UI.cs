// Stand-in for UnityEngine.GameObject (the engine is not rebuilt): an object is active in the hierarchy when it and every parent are active; a change of that tells its components; destroying it destroys its children.
namespace UnityEngine
{
    public sealed partial class GameObject
    {
        private bool isActiveSelf = true;

        public bool activeSelf => isActiveSelf;

        public bool activeInHierarchy => isActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            isActiveSelf = value;
            if (wasActive != activeInHierarchy)
                EngineLoop.ActiveChanged(this, !wasActive);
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
        internal void DestroyHierarchy() => DestroyHierarchy(activeInHierarchy);

        /// <summary>
        /// The object's components end first, then its children's.
        /// </summary>
        private void DestroyHierarchy(bool wasActive)
        {
            Transform[] children = transform.children.ToArray();
            DestroyComponents(wasActive);
            foreach (Transform child in children)
            {
                child.SetParent(null);
                child.gameObject.DestroyHierarchy(wasActive && child.gameObject.activeSelf);
            }
            transform.SetParent(null);
        }

        internal void RemoveComponent(Component component)
        {
            component.isDestroyed = true;
            components.Remove(component);
            if (component is MonoBehaviour behaviour)
                EngineLoop.Remove(behaviour, behaviour.isActiveAndEnabled);
        }
    }
}
