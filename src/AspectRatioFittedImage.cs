using UnityEngine;
using UnityEngine.UI;

namespace LansaLix
{
    /// <summary>
    /// Displays an image and maintains its aspect ratio.
    /// </summary>
    [RequireComponent(typeof(Image), typeof(AspectRatioFitter))]
    public class AspectRatioFittedImage : MonoBehaviour
    {
        /// <summary>
        /// Internal cached image component on the gameobject, available through the public readonly property.
        /// </summary>
        private Image _image;
        /// <summary>
        /// Internal cached aspect ratio fitter component on the gameobject, available through the public readonly property.
        /// </summary>
        private AspectRatioFitter _aspectRatioFitter;
        /// <summary>
        /// Whetehr or not to disable the GameObject this component is on when there is no sprite assigned to the Image.
        /// </summary>
        [SerializeField]
        private bool disableGameObjectWhenNoSprite;
        /// <summary>
        /// Convenience property to the GameObject's Image component.
        /// </summary>
        public Image image
        {
            // The null-coalescing operator skips Unity's destroyed-object check, so a destroyed
            // cached component is not re-fetched.
            get { return _image ?? (_image = GetComponent<Image>()); }
        }
        /// <summary>
        /// Convenience property to the GameObject's AspectRatioFitter component.
        /// </summary>
        public AspectRatioFitter aspectRatioFitter
        {
            get { return _aspectRatioFitter ?? (_aspectRatioFitter = GetComponent<AspectRatioFitter>()); }
        }
        /// <summary>
        /// The sprite to display. Refreshes the aspect ratio and optionally disables the gameobject when set.
        /// </summary>
        public Sprite sprite
        {
            get { return image.sprite; }
            set
            {
                image.sprite = value;
                // Aspect ratio is refreshed before visibility so the object has the right shape
                // when it turns on.
                RefreshAspectRatio();
                RefreshVisibility();
            }
        }
        /// <summary>
        /// Resets the aspect ratio on the AsepctRatioFitter to match the assigned Sprite.
        /// </summary>
        public void RefreshAspectRatio()
        {
            if (sprite == null)
                return;
            
            // Uses the sprite rect, not the texture, so atlas sprites keep their own proportions;
            // a zero-height rect gives infinity.
            aspectRatioFitter.aspectRatio = sprite.rect.width/sprite.rect.height;
        }
        /// <summary>
        /// Optionally disables the GameObject when there is no sprite assigned to the Image.
        /// </summary>
        public void RefreshVisibility()
        {
            // Disabling the GameObject also stops this component, so something else must set the
            // sprite to bring it back.
            if (disableGameObjectWhenNoSprite)
                gameObject.SetActive(image.sprite != null);
        }

        protected void Start()
        {
            RefreshVisibility();
        }
    }
}
