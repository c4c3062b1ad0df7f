// Stand-in for Unity UI's graphics (Unity UI is not rebuilt): a graphic's colour and material, kept as set; nothing is drawn.
namespace UnityEngine.UI
{
    public partial class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public virtual Material material { get; set; }
    }

    public partial class MaskableGraphic : Graphic
    {
    }
}
