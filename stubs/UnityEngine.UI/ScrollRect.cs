// Stand-in for UnityEngine.UI.ScrollRect (Unity UI is not rebuilt): the content, the viewport over it and the scroll position (1 at the top), kept as set.
namespace UnityEngine.UI
{
    public partial class ScrollRect : MonoBehaviour
    {
        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public float verticalNormalizedPosition { get; set; } = 1f;
    }
}
