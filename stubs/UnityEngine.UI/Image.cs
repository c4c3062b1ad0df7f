// Stand-in for UnityEngine.UI.Image (Unity UI is not rebuilt): the sprite an image shows and how, kept as set.
namespace UnityEngine.UI
{
    public partial class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
        public bool preserveAspect { get; set; }
    }
}
