/*
 * Shows one HUD icon for either a stage mutator or a status effect instance. Its sprite loads
 * through a helper that Update hands the image to every frame. Initialize must give the helper its
 * asset and event databases before either setter starts a load. Hover and unhover input on its own
 * button goes to the two callbacks, and the hover callback carries this icon.
 */
using System;
using LansaLix.Ares;
using LansaLix.Ares.SharedSOs;
using LansaLix.Ares.WorldHandle;
using LansaLix.EcsEventSystem;
using UnityEngine;
using UnityEngine.UI;

namespace LansaLix
{
    /// <summary>
    /// A status effect or stage mutator on the HUD: its icon on a button whose hover gives its
    /// tooltip.
    /// </summary>
    public sealed class StatusEffectUI : MonoBehaviour
    {
        [SerializeField] private GameUIButton button;
        [SerializeField] private Image icon;

        public Action<StatusEffectUI> OnSelfHovered;
        public Action OnSelfUnhovered;

        private readonly AddressableSpriteHelper iconSpriteHelper = new AddressableSpriteHelper();

        public GameUIButton Button => button;
        public StageMutatorData StageMutatorData { get; private set; }
        public StatusEffectData StatusEffectData { get; private set; }
        public Handle<StatusEffect> InstanceHandle { get; private set; }

        private void Update()
        {
            // Every frame hands the image to the helper; the setters only start the load.
            iconSpriteHelper.Update(icon);
        }

        public void Initialize(ClientAssetDB clientAssetDb, EventDB eventDb)
        {
            iconSpriteHelper.Initialize(clientAssetDb, eventDb);
        }

        /// <summary>
        /// ownerId names the screen that holds the icon.
        /// </summary>
        public void SetStageMutatorData(ScreenAssetOwnerId ownerId, EntityHandle entHandle, StageMutatorData stageMutatorData)
        {
            // Setting a mutator clears the status effect fields, and the other setter clears the
            // mutator, so at most one of the two data properties is set.
            StageMutatorData = stageMutatorData;
            StatusEffectData = null;
            InstanceHandle = default;
            iconSpriteHelper.StartSpriteLoad(entHandle, stageMutatorData.HelperData.AssetAddressIcon);
        }

        public void SetStatusEffect(EntityHandle sourceEntHandle, EntityHandle targetEntHandle, Handle<StatusEffect> instanceHandle, StatusEffectData statusEffectData)
        {
            StageMutatorData = null;
            StatusEffectData = statusEffectData;
            InstanceHandle = instanceHandle;
            // The icon loads against the target unit's handle, not the source's.
            iconSpriteHelper.StartSpriteLoad(targetEntHandle, statusEffectData.AssetAddressIcon);
        }

        public bool ApplyScreenInput(InputSignal inputSignal)
        {
            // Input is taken only while the icon is active in the hierarchy and came from this
            // icon's button; anything else returns false and is left for other handlers.
            if (!gameObject.activeInHierarchy || !button.IsGameUIComponent(inputSignal.GameUI))
            {
                return false;
            }
            switch (inputSignal.InputName)
            {
                // Pointer and gamepad navigation are treated alike, so hover works with either.
                case GameInputName.PointerEnter:
                case GameInputName.NavEnter:
                    OnSelfHovered?.Invoke(this);
                    return true;
                case GameInputName.PointerExit:
                case GameInputName.NavExit:
                    OnSelfUnhovered?.Invoke();
                    return true;
            }
            return false;
        }
    }
}
