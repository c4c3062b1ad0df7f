// Stand-in for Unity UI's selectables (Unity UI is not rebuilt): whether an element takes input, its image, and where gamepad navigation goes from it, kept as set.
namespace UnityEngine.UI
{
    public partial class Selectable : MonoBehaviour
    {
        [SerializeField] private Image targetImage;

        public bool interactable { get; set; } = true;
        public Image image => targetImage;
        public Navigation navigation { get; set; }
    }

    public partial class Button : Selectable
    {
    }

    public partial struct Navigation
    {
        public enum Mode
        {
            None,
            Horizontal,
            Vertical,
            Automatic,
            Explicit,
        }

        public Mode mode { get; set; }
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }
    }
}
