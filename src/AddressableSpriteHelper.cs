using LansaLix.EcsEventSystem;
using UnityEngine;
using UnityEngine.UI;

namespace LansaLix
{
    /// <summary>
    /// Loads a sprite by address for an image: the load starts, and the image takes the sprite at
    /// the first update after it has loaded. A newer load or a clear drops an older one.
    /// </summary>
    public sealed class AddressableSpriteHelper
    {
        private ClientAssetDB clientAssetDb;
        private int loadNumber;
        private Sprite loadedSprite;
        private bool hasSpriteToApply;

        public void Initialize(ClientAssetDB setClientAssetDb, EventDB eventDb, EntityHandle ownerHandle = default)
        {
            clientAssetDb = setClientAssetDb;
        }

        public void StartSpriteLoad(EntityHandle entHandle, string address)
        {
            StartSpriteLoad(address);
        }

        public void StartSpriteLoad(string address)
        {
            int thisLoad = ++loadNumber;
            hasSpriteToApply = false;
            clientAssetDb.LoadSprite(address, sprite =>
            {
                if (thisLoad == loadNumber && sprite != null)
                {
                    loadedSprite = sprite;
                    hasSpriteToApply = true;
                }
            });
        }

        public void Clear()
        {
            loadNumber++;
            hasSpriteToApply = false;
            loadedSprite = null;
        }

        /// <summary>
        /// Puts a loaded sprite on the image, with the material (when given), at the alpha and
        /// scale; activateImage shows the image.
        /// </summary>
        public void Update(Image image, Material material = null, float alpha = 1f, bool preserveAspect = false, float scale = 1f, bool activateImage = true)
        {
            if (!hasSpriteToApply)
            {
                return;
            }
            hasSpriteToApply = false;
            image.sprite = loadedSprite;
            if (material != null)
            {
                image.material = material;
            }
            image.color = new Color(image.color.r, image.color.g, image.color.b, alpha);
            image.preserveAspect = preserveAspect;
            image.transform.localScale = new Vector3(scale, scale, scale);
            if (activateImage)
            {
                image.gameObject.SetActive(true);
            }
        }
    }
}
