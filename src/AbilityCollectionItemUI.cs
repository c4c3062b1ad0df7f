using System;
using System.Collections.Generic;
using LansaLix.EcsEventSystem;
using UnityEngine;
using UnityEngine.UI;

namespace LansaLix
{
    /// <summary>
    /// One ability of the collection with its ascensions beside it.
    /// </summary>
    public sealed class AbilityCollectionItemUI : MonoBehaviour
    {
        [SerializeField] private CollectionItemUI defaultAbilityItem;
        [SerializeField] private List<CollectionItemUI> ascensionItems = new List<CollectionItemUI>();

        public Action<InventoryItemUI> OnItemNavEntered;
        public Action<InventoryItemUI> OnItemSelected;
        public Action<InventoryItemUI> OnItemHovered;
        public Action OnItemUnhovered;

        public CollectionItemUI DefaultAbilityItem => defaultAbilityItem;
        public List<CollectionItemUI> AscensionItems => ascensionItems;
        public Selectable FirstGamepadSelectable => defaultAbilityItem.FirstGamepadSelectable;

        public void Initialize(EntityHandle playerEntHandle, ClientAssetDB clientAssetDb, EventDB eventDb)
        {
            // The callbacks are copied into each item here. Assigning OnItemSelected or the others
            // after Initialize does not reach items already set up.
            defaultAbilityItem.OnItemNavEntered = OnItemNavEntered;
            defaultAbilityItem.OnItemSelected = OnItemSelected;
            defaultAbilityItem.OnItemHovered = OnItemHovered;
            defaultAbilityItem.OnItemUnhovered = OnItemUnhovered;
            // The callbacks are set before the item's own Initialize runs.
            defaultAbilityItem.Initialize(playerEntHandle, clientAssetDb, eventDb);
            foreach (CollectionItemUI ascension in ascensionItems)
            {
                ascension.OnItemNavEntered = OnItemNavEntered;
                ascension.OnItemSelected = OnItemSelected;
                ascension.OnItemHovered = OnItemHovered;
                ascension.OnItemUnhovered = OnItemUnhovered;
                ascension.Initialize(playerEntHandle, clientAssetDb, eventDb);
            }
        }

        /// <summary>
        /// Ascension slots past the ability's ascensions are hidden.
        /// </summary>
        public void Set(PlayerCollectionsWrapper.AbilityWrapper abilityWrapper)
        {
            defaultAbilityItem.Set(abilityWrapper);
            // Slots are matched to ascensions by index. Ascensions beyond the slot count are not
            // shown.
            for (int i = 0; i < ascensionItems.Count; i++)
            {
                if (i < abilityWrapper.ascenionAbilityWrappers.Count)
                {
                    ascensionItems[i].Set(abilityWrapper.ascenionAbilityWrappers[i]);
                }
                else
                {
                    // Only slots past the ability's ascension count are switched off here.
                    ascensionItems[i].gameObject.SetActive(false);
                }
            }
        }

        public bool ApplyScreenInput(InputSignal inputSignal)
        {
            // Items are tried in order, the default item first. The input goes no further once one
            // of them returns true.
            return defaultAbilityItem.ApplyScreenInput(inputSignal) || ascensionItems.Exists(item => item.ApplyScreenInput(inputSignal));
        }
    }
}
