using System;
using LansaLix.Ares;
using LansaLix.EcsEventSystem;
using LansaLix.SharedDataLoader;
using UnityEngine;
using UnityEngine.UI;

namespace LansaLix
{
    /// <summary>
    /// One item slot: the item's icon on a game button, reporting when it is selected, hovered or
    /// reached by navigation. An empty slot shows its icon faded.
    /// </summary>
    public sealed class InventoryItemUI : MonoBehaviour
    {
        [SerializeField] private GameUIButton button;
        [SerializeField] private Image iconImage;

        public Action<InventoryItemUI> OnSelfNavEnter;
        public Action<InventoryItemUI> OnSelfSelected;
        public Action<InventoryItemUI> OnSelfHovered;
        public Action OnSelfUnhovered;

        private readonly AddressableSpriteHelper iconSpriteHelper = new AddressableSpriteHelper();
        private InventoryLocation inventoryLocation;
        private float iconAlpha = 1f;
        private float emptyIconAlpha = 1f;

        public IItemable ItemData { get; private set; }
        public AbilityData AbilityData { get; private set; }

        public GameUIButton GetGameUIButton()
        {
            return button;
        }

        private void Update()
        {
            iconSpriteHelper.Update(iconImage, null, iconAlpha);
        }

        /// <summary>
        /// iconAlpha is the icon's alpha with an item, emptyIconAlpha without.
        /// </summary>
        public void Initialize(InventoryLocation setInventoryLocation, ClientAssetDB clientAssetDb, EventDB eventDb, float setIconAlpha, float setEmptyIconAlpha)
        {
            inventoryLocation = setInventoryLocation;
            iconAlpha = setIconAlpha;
            emptyIconAlpha = setEmptyIconAlpha;
            iconSpriteHelper.Initialize(clientAssetDb, eventDb);
        }

        public void ResetItem()
        {
            ItemData = null;
            AbilityData = null;
            iconSpriteHelper.Clear();
            iconImage.sprite = null;
            iconImage.color = new Color(1f, 1f, 1f, emptyIconAlpha);
        }

        /// <summary>
        /// An item shown by its data alone, with no instance in an inventory.
        /// </summary>
        public void SetStatelessItem(EntityHandle ownerEntHandle, IItemable item, int count)
        {
            ResetItem();
            ItemData = item;
            iconSpriteHelper.StartSpriteLoad(ownerEntHandle, item.AssetAddressIcon);
        }

        public void SetUnlockedAbility(EntityHandle ownerEntHandle, AbilityData abilityData)
        {
            ResetItem();
            AbilityData = abilityData;
            iconSpriteHelper.StartSpriteLoad(ownerEntHandle, abilityData.AssetAddressIcon);
        }

        /// <summary>
        /// A trigger selects the slot; pointer and navigation on its button hover it or leave it.
        /// </summary>
        public bool ApplyScreenInput(InputSignal inputSignal)
        {
            if (button.TryTrigger(inputSignal))
            {
                OnSelfSelected?.Invoke(this);
                return true;
            }
            if (!gameObject.activeInHierarchy || !button.IsGameUIComponent(inputSignal.GameUI))
            {
                return false;
            }
            switch (inputSignal.InputName)
            {
                case GameInputName.PointerEnter:
                    OnSelfHovered?.Invoke(this);
                    return true;
                case GameInputName.NavEnter:
                    OnSelfNavEnter?.Invoke(this);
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
