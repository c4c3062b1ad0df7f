// Stand-in for TextMeshPro's input field (TextMeshPro is not rebuilt): the text typed and whether the field has the keyboard, kept as set.
namespace TMPro
{
    public partial class TMP_InputField : UnityEngine.UI.Selectable
    {
        public string text { get; set; } = string.Empty;
        public bool isFocused { get; private set; }

        public void ActivateInputField() => isFocused = true;

        public void DeactivateInputField() => isFocused = false;
    }
}
