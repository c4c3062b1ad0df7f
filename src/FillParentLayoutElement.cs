/*
 * Reports its parent's current width and height to Unity's layout system as its minimum size,
 * leaving every preferred, flexible and priority value at 0. The parent RectTransform is looked up
 * on the first layout pass and cached.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LansaLix
{
    /// <summary>
    /// Layout element that matches the size of its parent.
    /// </summary>
    public class FillParentLayoutElement : MonoBehaviour, ILayoutElement
    {
        private RectTransform parentRectTransform;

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
        public void CalculateLayoutInputHorizontal()
        {
            // The parent is cached only once it is found. If the parent has no RectTransform, the
            // lookup repeats each pass and the minimum stays 0. The transform must have a parent
            // at this point.
            if (parentRectTransform == null) parentRectTransform = transform.parent.GetComponent<RectTransform>();

            minWidth = parentRectTransform ? parentRectTransform.rect.width : 0;
        }
        /// <inheritdoc />
        public void CalculateLayoutInputVertical()
        {
            if (parentRectTransform == null) parentRectTransform = transform.parent.GetComponent<RectTransform>();

            minHeight = parentRectTransform ? parentRectTransform.rect.height : 0;
        }
    }
}
