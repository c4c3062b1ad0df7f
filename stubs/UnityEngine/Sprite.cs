// Stand-in for UnityEngine.Sprite (the engine is not rebuilt): a region of a texture.
namespace UnityEngine
{
    public sealed partial class Sprite : Object
    {
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { rect = rect };
        }
    }
}
