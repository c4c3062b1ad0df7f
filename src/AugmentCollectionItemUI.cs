/*
 * Pairs one ability item with a fixed row of augment buttons. Set records the ability's upgrade
 * data in order and leaves one visible button per upgrade. ApplyScreenInput lets the ability item
 * try the input first, then maps a triggered button back to the upgrade at the same index.
 */
using System;
using System.Collections.Generic;
using LansaLix.Ares;
using LansaLix.EcsEventSystem;
using UnityEngine;
using UnityEngine.UI;

namespace LansaLix
{
    /// <summary>
    /// One ability of the collection with a button for each of its augments.
    /// </summary>
    public sealed class AugmentCollectionItemUI : MonoBehaviour
    {
        [SerializeField] private CollectionItemUI abilityItem;
        [SerializeField] private List<GameUIButton> augmentItems = new List<GameUIButton>();

        public Action<AbilityData, AbilityUpgradeData> OnAugmentSelected;
        public Action<InventoryItemUI> OnItemNavEntered;
        public Action<InventoryItemUI> OnItemSelected;
        public Action<InventoryItemUI> OnItemHovered;
        public Action OnItemUnhovered;

        private readonly List<AbilityUpgradeData> abilityUpgradeDatas = new List<AbilityUpgradeData>();

        public CollectionItemUI AbilityItem => abilityItem;
        public List<GameUIButton> AugmentItems => augmentItems;
        public IReadOnlyList<AbilityUpgradeData> AbilityUpgradeDatas => abilityUpgradeDatas;
        public Selectable FirstGamepadSelectable => abilityItem.FirstGamepadSelectable;

        public void Initialize(EntityHandle playerEntHandle, ClientAssetDB clientAssetDb, EventDB eventDb)
        {
            // The callbacks are copied into the ability item as they are at this moment, so they
            // must be assigned before Initialize; reassigning them here later does not reach the
            // item.
            abilityItem.OnItemNavEntered = OnItemNavEntered;
            abilityItem.OnItemSelected = OnItemSelected;
            abilityItem.OnItemHovered = OnItemHovered;
            abilityItem.OnItemUnhovered = OnItemUnhovered;
            abilityItem.Initialize(playerEntHandle, clientAssetDb, eventDb);
        }

        /// <summary>
        /// Augment buttons past the ability's augments are hidden.
        /// </summary>
        public void Set(PlayerCollectionsWrapper.AbilityWrapper abilityWrapper)
        {
            abilityItem.Set(abilityWrapper);
            abilityUpgradeDatas.Clear();
            foreach (PlayerCollectionsWrapper.AugmentWrapper augment in abilityWrapper.augmentWrappers)
            {
                abilityUpgradeDatas.Add(augment.abilityUpgradeData);
            }
            // Button i stays visible only while i is below the upgrade count: with 2 upgrades and
            // 4 buttons, buttons 0 and 1 show and buttons 2 and 3 hide; null entries are skipped.
            for (int i = 0; i < augmentItems.Count; i++)
            {
                augmentItems[i]?.gameObject.SetActive(i < abilityUpgradeDatas.Count);
            }
        }

        public bool ApplyScreenInput(InputSignal inputSignal)
        {
            // If the ability item uses the input, no augment button is checked.
            if (abilityItem.ApplyScreenInput(inputSignal))
            {
                return true;
            }
            // Bounded by both counts, so a button without an upgrade, or an upgrade without a
            // button, is never looked at.
            for (int i = 0; i < augmentItems.Count && i < abilityUpgradeDatas.Count; i++)
            {
                if (augmentItems[i] != null && augmentItems[i].TryTrigger(inputSignal))
                {
                    OnAugmentSelected?.Invoke(abilityItem.AbilityData, abilityUpgradeDatas[i]);
                    return true;
                }
            }
            return false;
        }
    }
}
