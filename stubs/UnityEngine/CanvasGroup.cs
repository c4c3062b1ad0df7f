// Stand-in for UnityEngine.CanvasGroup (the engine is not rebuilt): a UI group's alpha, kept as set.
namespace UnityEngine
{
    public sealed partial class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}
