using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// A renderer's own copy of its material, so changing it leaves the shared material alone.
    /// </summary>
    public sealed class RendererMaterial
    {
        private readonly Renderer renderer;
        private readonly Material shared;

        private Material material;

        /// <summary>
        /// Setting it puts the given material on the renderer in place of the copy.
        /// </summary>
        public Material Material
        {
            get => material;
            set
            {
                material = value;
                renderer.sharedMaterial = value;
            }
        }

        private RendererMaterial(Renderer renderer, bool applyToRenderer)
        {
            this.renderer = renderer;
            shared = renderer.sharedMaterial;
            material = new Material(shared);
            if (applyToRenderer)
            {
                renderer.sharedMaterial = material;
            }
        }

        /// <summary>
        /// The cached copy, made on first use; null when there is no renderer or material to copy.
        /// With instantiate false nothing new is made.
        /// </summary>
        public static RendererMaterial GetOrCreateCanBeNull(ref RendererMaterial cached, Renderer renderer, bool instantiate, bool applyToRenderer)
        {
            if (cached == null && instantiate && renderer != null && renderer.sharedMaterial != null)
            {
                cached = new RendererMaterial(renderer, applyToRenderer);
            }
            return cached;
        }

        /// <summary>
        /// Gives the renderer its shared material back.
        /// </summary>
        public void Destroy()
        {
            if (renderer != null && renderer.sharedMaterial == material)
            {
                renderer.sharedMaterial = shared;
            }
            material = null;
        }
    }
}
