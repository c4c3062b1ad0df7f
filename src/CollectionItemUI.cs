/*
 * Displays one collection entry (a vestige, ability or consumable) by passing its data to an
 * embedded InventoryItemUI and toggling the lock, rarity and mastered overlays around it.
 * Initialize must run once before any Set, because it stores the player handle that every Set
 * asserts on and captures the art image's unlocked material. Each Set overload activates the
 * object and rewrites lock and mastered state from its wrapper. PrepareForAnimation and Animate
 * form a separate two-step path: first show the mastered overlays at zero alpha, then play the
 * director.
 */
using System;
using LansaLix.Ares;
using LansaLix.Ares.SharedSOs;
using LansaLix.EcsEventSystem;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace LansaLix
{
    public sealed class CollectionItemUI : MonoBehaviour
    {
        [SerializeField]
        private Material uiSpriteAdditiveMaterial;

        [SerializeField]
        private InventoryItemUI inventoryItemUI;

        [SerializeField]
        private Image lockIcon;

        [SerializeField]
        private Image rarityBg;

        [SerializeField]
        private Image art;

        [SerializeField]
        private Image masteredFrame;
        [SerializeField] private Image masteredEmphasis;

        [SerializeField] private PlayableDirector animationDirector;

        public Action<InventoryItemUI> OnItemNavEntered;
        public Action<InventoryItemUI> OnItemSelected;
        public Action<InventoryItemUI> OnItemHovered;
        public Action OnItemUnhovered;

        public AbilityData AbilityData => inventoryItemUI.AbilityData;
        public GameUIButton Button => inventoryItemUI.GetGameUIButton();
        public Selectable FirstGamepadSelectable => inventoryItemUI.GetGameUIButton().GetSelectable();
        public IItemable ItemData => inventoryItemUI.ItemData;

        private Material defaultMaterial;

        /// <summary>
        /// Starts invalid so the assertion in each Set catches a call made before Initialize.
        /// </summary>
        private EntityHandle playerEntHandle = EntityHandle.InvalidEntity;

        public void Initialize(EntityHandle setPlayerEntHandle, ClientAssetDB setClientAssetDb, EventDB setEventDb)
        {
            // The current delegate values are copied here, so handlers assigned to the OnItem
            // fields after Initialize never reach inventoryItemUI; assign them first.
            inventoryItemUI.OnSelfNavEnter = OnItemNavEntered;
            inventoryItemUI.OnSelfSelected = OnItemSelected;
            inventoryItemUI.OnSelfHovered = OnItemHovered;
            inventoryItemUI.OnSelfUnhovered = OnItemUnhovered;
            inventoryItemUI.Initialize(InventoryLocation.None, setClientAssetDb, setEventDb, 1f, 0.2f);
            inventoryItemUI.ResetItem();

            playerEntHandle = setPlayerEntHandle;
            // Captured once, before any locked state swaps in the additive material, so
            // UpdateLockedState can put the unlocked material back.
            defaultMaterial = art.material;
        }

        public void Set(PlayerCollectionsWrapper.VestigeWrapper vestigeWrapper)
        {
            Log.Assert(LogGroups.UI, playerEntHandle.IsValid);
            gameObject.SetActive(true);
            inventoryItemUI.SetStatelessItem(playerEntHandle, vestigeWrapper.equipmentData, 1);
            rarityBg.gameObject.SetActive(true);

            UpdateLockedState(vestigeWrapper.isLocked);
            UpdateMasteredState(vestigeWrapper.isMastered);
        }

        public void Set(PlayerCollectionsWrapper.AbilityWrapper abilityWrapper)
        {
            Log.Assert(LogGroups.UI, playerEntHandle.IsValid);
            gameObject.SetActive(true);
            inventoryItemUI.SetUnlockedAbility(playerEntHandle, abilityWrapper.abilityData);
            // Abilities show no rarity background and never show the mastered frame.
            rarityBg.gameObject.SetActive(false);

            UpdateLockedState(abilityWrapper.isLocked);
            UpdateMasteredState(false);
        }

        public void Set(PlayerCollectionsWrapper.ConsumableWrapper consumableWrapper)
        {
            Log.Assert(LogGroups.UI, playerEntHandle.IsValid);
            gameObject.SetActive(true);
            inventoryItemUI.SetStatelessItem(playerEntHandle, consumableWrapper.consumableData, 1);
            rarityBg.gameObject.SetActive(true);

            UpdateLockedState(consumableWrapper.isLocked);
            UpdateMasteredState(false);
        }

        private void UpdateLockedState(bool isLocked)
        {
            art.material = isLocked ? uiSpriteAdditiveMaterial : defaultMaterial;
            lockIcon.gameObject.SetActive(isLocked);
        }

        private void UpdateMasteredState(bool isMastered)
        {
            masteredFrame.gameObject.SetActive(isMastered);
            // Forcing white undoes the zero alpha that PrepareForAnimation leaves, so a later Set
            // shows a mastered frame fully opaque; the emphasis image is not reset by any Set and
            // keeps whatever state the animation left.
            masteredFrame.color = Color.white;
        }

        public bool ApplyScreenInput(InputSignal inputSignal)
        {
            return inventoryItemUI.ApplyScreenInput(inputSignal);
        }

        public void PrepareForAnimation()
        {
            // Both overlays are switched on even for items not yet shown as mastered, but at zero
            // alpha, so nothing is visible until Animate plays the director.
            masteredFrame.gameObject.SetActive(true);
            masteredEmphasis.gameObject.SetActive(true);
            masteredFrame.color = masteredFrame.color.SetAlpha(0);
            masteredEmphasis.color = masteredEmphasis.color.SetAlpha(0);
        }

        public void Animate()
        {
            animationDirector.gameObject.SetActive(true);
            animationDirector.Play();
        }
    }
}
