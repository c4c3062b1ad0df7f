using UnityEngine;
using UnityEngine.UI;

namespace LansaLix
{
    public static class ScrollRectExtensions
    {
        /// <summary>
        /// Scrolls a vertical list just enough that the element, with padding around it, is in
        /// the viewport. Elements sit below the content's top, their y going down from 0.
        /// </summary>
        public static void FrameElementInViewportForGamepad(this ScrollRect scrollRect, RectTransform element, float padding)
        {
            float scrollRange = scrollRect.content.sizeDelta.y - scrollRect.viewport.sizeDelta.y;
            if (scrollRange <= 0f)
            {
                return;
            }
            float scrolled = (1f - scrollRect.verticalNormalizedPosition) * scrollRange;
            float top = -element.anchoredPosition.y - padding;
            float bottom = -element.anchoredPosition.y + element.sizeDelta.y + padding;
            if (top < scrolled)
            {
                scrolled = top;
            }
            else if (bottom > scrolled + scrollRect.viewport.sizeDelta.y)
            {
                scrolled = bottom - scrollRect.viewport.sizeDelta.y;
            }
            scrollRect.verticalNormalizedPosition = 1f - Mathf.Clamp01(scrolled / scrollRange);
        }
    }
}
