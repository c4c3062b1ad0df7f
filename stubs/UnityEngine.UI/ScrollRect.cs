// Stand-in for UnityEngine.UI.ScrollRect (Unity UI is not rebuilt): the content, the viewport over it and the scroll position (1 at the top), kept as set.
namespace UnityEngine.UI
{
    public partial class ScrollRect : MonoBehaviour
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;

        public RectTransform content => m_Content;
        public RectTransform viewport => m_Viewport;
        public float verticalNormalizedPosition { get; set; } = 1f;
    }
}
