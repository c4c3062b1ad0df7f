// Stand-in for UnityEngine's textures (the engine is not rebuilt): a texture is its size; no pixels are kept.
namespace UnityEngine
{
    public partial class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public sealed partial class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// A texture of the shipped data, a blank placeholder.
        /// </summary>
        private Texture2D()
        {
        }
    }
}
