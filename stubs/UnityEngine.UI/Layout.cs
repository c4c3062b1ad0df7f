// Stand-in for Unity UI's layout (Unity UI is not rebuilt): layout elements report their sizes; a rebuild asks the element's layout components, then its children's, for them. A layout group's preferred size is its rect's size.
namespace UnityEngine.UI
{
    public partial interface ILayoutElement
    {
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }

        void CalculateLayoutInputHorizontal();

        void CalculateLayoutInputVertical();
    }

    public abstract partial class LayoutGroup : MonoBehaviour, ILayoutElement
    {
        public float minWidth { get; private set; }
        public float preferredWidth { get; private set; }
        public float flexibleWidth => 0;
        public float minHeight { get; private set; }
        public float preferredHeight { get; private set; }
        public float flexibleHeight => 0;
        public int layoutPriority => 0;

        /// <summary>
        /// Unity's LayoutGroup works out these sizes from its children and padding. This stub takes
        /// them from its own RectTransform's sizeDelta instead, or 0 when it has none.
        /// </summary>
        public void CalculateLayoutInputHorizontal()
        {
            float width = GetComponent<RectTransform>()?.sizeDelta.x ?? 0;
            minWidth = width;
            preferredWidth = width;
        }

        public void CalculateLayoutInputVertical()
        {
            float height = GetComponent<RectTransform>()?.sizeDelta.y ?? 0;
            minHeight = height;
            preferredHeight = height;
        }
    }

    public partial class HorizontalLayoutGroup : LayoutGroup
    {
    }

    public static partial class LayoutRebuilder
    {
        /// <summary>
        /// Only layout inputs are calculated here, and nothing sets any child's size or position.
        /// Unity's rebuild does both.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            Rebuild(layoutRoot.gameObject);
        }

        private static void Rebuild(GameObject gameObject)
        {
            for (int i = 0; i < gameObject.transform.childCount; i++)
            {
                Rebuild(gameObject.transform.GetChild(i).gameObject);
            }
            ILayoutElement element = gameObject.GetComponent<ILayoutElement>();
            if (element != null && (!(element is Behaviour behaviour) || behaviour.enabled))
            {
                element.CalculateLayoutInputHorizontal();
                element.CalculateLayoutInputVertical();
            }
        }
    }
}
