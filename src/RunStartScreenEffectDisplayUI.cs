/*
 * Shows one effect row: an icon loaded asynchronously from an asset address, a localized
 * description, and a label whose colour shows whether the row is filled or cleared. Initialize
 * must run once before Set. Update runs every frame so the sprite helper can apply a finished load
 * to the icon.
 */
using LansaLix.SharedDataLoader;
using LansaLix.Ares;
using LansaLix.Ares.SharedSOs;
using static LansaLix.Ares.WorldState;
using LansaLix.EcsEventSystem;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Components;
using UnityEngine.UI;

namespace LansaLix
{
    public sealed class RunStartScreenEffectDisplayUI : MonoBehaviour
    {
        [SerializeField] private Image icon;
        [SerializeField] private TextMeshProUGUI label;

        [SerializeField] private LocalizeStringEvent descriptionLocalizeStringEvent;

        private readonly AddressableSpriteHelper addressableSpriteHelper = new AddressableSpriteHelper();
        
        public void Update()
        {
            // Polled every frame, so a sprite load started in Set can finish on a later frame.
            addressableSpriteHelper.Update(icon, null);
        }
        
        public void Initialize(EntityHandle playerHandle, ClientAssetDB clientAssetDb, EventDB eventDb)
        {
            addressableSpriteHelper.Initialize(clientAssetDb, eventDb, playerHandle);
            descriptionLocalizeStringEvent.SetEmptyTextOverride(true);
        }

        public void Set(EntityHandle entityHandle, HelperData helperData, LocalizationSystem.State.IReadonly localizationRo, GenericLocalizationContext genericLocalizationContext, IReadonly worldStateRo, AssetLibrary assetLibrary)
        {
            // The icon is hidden at the start of every Set. No load is started when the helper's
            // icon address is null or empty.
            icon.gameObject.SetActive(false);
            if (!string.IsNullOrEmpty(helperData.AssetAddressIcon))
            {
                addressableSpriteHelper.StartSpriteLoad(helperData.AssetAddressIcon);
            }

            LocalizationHelper.SetLocalization(descriptionLocalizeStringEvent, helperData.DescriptionKey, helperData.GetType(),
                useSmallTextFont: true);
            // The description string gets two arguments: the localization reader and the shared
            // generic localization context.
            LocalizationHelper.AddArgument(descriptionLocalizeStringEvent, localizationRo, false);
            LocalizationHelper.AddArgument(descriptionLocalizeStringEvent, genericLocalizationContext, true);

            // Restores the label that Clear made transparent.
            label.color = Color.white;
        }

        /// <summary>
        /// Makes the label and icon transparent and resets the sprite helper. Rows are cleared this
        /// way before they are refilled or hidden.
        /// </summary>
        public void Clear()
        {
            label.color = Color.clear;
            icon.color = Color.clear;
            addressableSpriteHelper.Clear();
        }
    }
}
