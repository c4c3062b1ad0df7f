using UnityEngine;
using UnityEngine.UI;

namespace LansaLix
{
    /// <summary>
    /// This element steals any provided layout propertions from its layout group on demand to be used somewhere else. (Probably the parent layout group)
    /// </summary>
    [RequireComponent(typeof(LayoutGroup))]
    public class LayoutGroupReplacementElement : MonoBehaviour, ILayoutElement
    {
        private LayoutGroup layoutGroup;
        private RectTransform rectTransform;

        /// <inheritdoc />
        public float minWidth { get; private set; }
        /// <inheritdoc />
        public float minHeight { get; private set; }

        // Unused fields
        /// <internal/>
        public float preferredWidth
        {
            get { return 0; }
        }
        /// <internal/>
        public float flexibleWidth
        {
            get { return 0; }
        }
        /// <internal/>
        public float preferredHeight
        {
            get { return 0; }
        }
        /// <internal/>
        public float flexibleHeight
        {
            get { return 0; }
        }
        /// <internal/>
        public int layoutPriority
        {
            get { return 0; }
        }
        /// <inheritdoc />
        public void CalculateLayoutInputHorizontal() { }
        /// <inheritdoc />
        public void CalculateLayoutInputVertical() { }

        private void Awake()
        {
            layoutGroup = GetComponent<LayoutGroup>();
            rectTransform = GetComponent<RectTransform>();
        }

        /// <summary>
        /// Disables the layout group so its properties are free for another element to copy. Recalculates the min width and height stats for this layout element.
        /// </summary>
        public void DisableLayoutGroup()
        {
            if (rectTransform == null || layoutGroup == null)
                return;
            
            // The rebuild runs while the group is still enabled, so its preferred sizes are
            // current when copied.
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
            minWidth = layoutGroup.preferredWidth;
            minHeight = layoutGroup.preferredHeight;

            // Enabling this element while the group is disabled makes the parent layout read the
            // copied sizes instead.
            enabled = true;
            layoutGroup.enabled = false;
        }
        /// <summary>
        /// Reenables the layout group so it can work its magic.
        /// </summary>
        public void EnableLayoutGroup()
        {
            // Turned off first so the parent layout stops reading the stale copied sizes once the
            // group is back.
            enabled = false;
            
            if (layoutGroup)
                layoutGroup.enabled = true;
        }
    }
}
