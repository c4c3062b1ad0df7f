// Stand-in for UnityEngine.UI.AspectRatioFitter (Unity UI is not rebuilt): the width-to-height ratio an element keeps, kept as set.
namespace UnityEngine.UI
{
    public partial class AspectRatioFitter : MonoBehaviour
    {
        public float aspectRatio { get; set; } = 1f;
    }
}
