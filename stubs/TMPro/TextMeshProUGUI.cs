// Stand-in for TextMeshPro's UI text (TextMeshPro is not rebuilt): the text shown, kept as set; no layout is computed, so its preferred width is 0.
namespace TMPro
{
    public partial class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        public string text { get; set; } = string.Empty;

        public float preferredWidth => 0f;

        public void SetText(string sourceText, bool updateTextMeshPro = true)
        {
            text = sourceText;
        }
    }

    public partial class TextMeshProUGUI : TMP_Text
    {
    }
}
