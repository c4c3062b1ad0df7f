/*
 * Runs a paged, filterable collection browser with four modes (abilities, vestiges, consumables
 * and augments) plus a detail card and lore panel for the hovered entry. Initialize builds the
 * dropdown options, wires slot callbacks and gamepad navigation, and creates the PaginationHelper
 * that every later step needs. Each frame, Update reads the filter controls and compares a hash of
 * them with the last one. When they change, it recopies the original collections into a working
 * copy, removes entries that fail the filters and resets paging. When paging asks for a refresh,
 * it redraws the slots. ApplyScreenInput routes each input signal through a fixed priority chain,
 * and a separate group of methods lets an end-of-run animation find and show the pages that hold
 * given vestiges.
 */
using System.Collections.Generic;
using System.Linq;
using LansaLix.Ares;
using LansaLix.Ares.SharedSOs;
using LansaLix.EcsEventSystem;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.UI;

namespace LansaLix
{
    public sealed class CollectionInnerAreaUI : MonoBehaviour
    {
        /// <summary>
        /// The member order must match the option order that Initialize gives modeFilterDropdown
        /// (ability, vestige, consumable, augment). CheckFilterChanged casts the selected option
        /// index straight to Mode, and Initialize casts initialMode back to an index.
        /// </summary>
        public enum Mode
        {
            Ability,
            Vestige,
            Consumable,
            Augment,
        }

        [SerializeField]
        private RarityVisualData rarityVisualData;

        /// <summary>
        /// Used once by Initialize to pick the starting dropdown option. After that, the mode comes
        /// from the dropdown every frame.
        /// </summary>
        [SerializeField]
        private Mode initialMode = Mode.Vestige;

        [SerializeField]
        [Header("Filter Buttons")]
        private ArtemisDropdown modeFilterDropdown;

        /// <summary>
        /// Label shown in place of the A00_None entry in both the rarity and character class
        /// dropdowns, because A00_None makes the filter predicates pass every item.
        /// </summary>
        [SerializeField]
        private LocalizedString allFilterLocString;

        [SerializeField]
        private InputFieldContainer textFilterInputFieldContainer;

        [SerializeField]
        private ArtemisDropdown characterClassFilterDropdown;

        [SerializeField]
        private ArtemisDropdown rarityFilterDropdown;

        [SerializeField]
        private InputIconContainerUI filterInputIconContainer;
        
        [Header("Pagination Area")]
        [SerializeField]
        private LocalizedString abilityHeaderLocString;

        [SerializeField]
        private LocalizedString vestigeHeaderLocString;

        [SerializeField]
        private LocalizedString consumableHeaderLocString;

        [SerializeField]
        private LocalizedString augmentHeaderLocString;

        [SerializeField]
        private Image mainBgImage;

        [SerializeField]
        private Sprite abilityBgSprite;

        [SerializeField]
        private Sprite vestigeBgSprite;

        [SerializeField]
        private Sprite consumableBgSprite;

        [SerializeField]
        private GameUIButton leftButton;

        [SerializeField]
        private GameUIButton rightButton;

        [SerializeField]
        private LocalizeStringEvent headerLocEvent;

        [SerializeField]
        private LocalizeStringEvent paginationLocEvent;

        /// <summary>
        /// Slot views for ability mode. Each slot shows one ability wrapper, with its default item
        /// and its ascension items.
        /// </summary>
        [SerializeField]
        private List<AbilityCollectionItemUI> abilityCollectionItems = new List<AbilityCollectionItemUI>();

        /// <summary>
        /// Slot views shared by vestige and consumable modes. The slot count is the page size for
        /// both modes.
        /// </summary>
        [SerializeField]
        private List<CollectionItemUI> collectionItems = new List<CollectionItemUI>();

        /// <summary>
        /// Slot views for augment mode. They draw from the same ability wrapper list as ability
        /// mode.
        /// </summary>
        [SerializeField]
        private List<AugmentCollectionItemUI> augmentCollectionItems = new List<AugmentCollectionItemUI>();

        [SerializeField]
        [Header("Details Area")]
        private CardUI cardUI;

        [SerializeField]
        private ArtemisTextButton loreButton;

        [SerializeField]
        private LocalizedString loreReadLocString;

        [SerializeField]
        private LocalizedString loreCloseLocString;

        [SerializeField]
        private GameObject loreFullContainer;

        [SerializeField]
        private LocalizeStringEvent loreLocEvent;

        [Header("End Run Animation")]
        [SerializeField]
        private CollectionInnerAreaUIAnimationController animationController;

        /// <summary>
        /// Selection remembered when focus moves into the card or the left filter area, so focus
        /// can return there later. GetFirstGamepadSelectable prefers it over the first slot.
        /// </summary>
        private Selectable lastSelectable;

        private EntityHandle playerEntHandle = EntityHandle.InvalidEntity;

        /// <summary>
        /// Initialize copies these three card delegates (OnCardXGenericPressed, OnCardHovered and
        /// OnElementUnhovered) onto cardUI and the slots by value. Handlers added after Initialize
        /// do not reach those views, so subscribers must be attached first. The vestige icon events
        /// and item events below go through lambdas or wrapper methods instead, so they are read at
        /// call time.
        /// </summary>
        public System.Action<CardUI> OnCardXGenericPressed;
        public System.Action<CardUI> OnVestigeIconGamepadCloseInputPressed;

        public System.Action<AbilityData, AbilityUpgradeData> OnAugmentSelected;
        public System.Action<InventoryItemUI, Mode> OnItemNavEntered;
        public System.Action<InventoryItemUI, Mode> OnItemSelected;
        public System.Action<InventoryItemUI, Mode> OnItemHovered;
        public System.Action<VestigeSetState, CardUI> OnVestigeIconHovered;
        public System.Action OnVestigeIconUnhovered;
        public System.Action<CardUI> OnCardHovered;
        public System.Action OnElementUnhovered;

        private Mode mode;
        private PaginationHelper paginationHelper;
        /// <summary>
        /// Unfiltered source collection. CheckFilterChanged copies it into
        /// currentPlayerCollectionsWrapper before filtering, so filtering never changes this
        /// instance.
        /// </summary>
        private PlayerCollectionsWrapper originalPlayerCollectionsWrapper;
        /// <summary>
        /// Working copy that has entries removed by the active filters. RenderCurrentPage reads
        /// slot data from it by page offset.
        /// </summary>
        private PlayerCollectionsWrapper currentPlayerCollectionsWrapper;
        private LocalizationSystem.State.IReadonly localizationRo;
        /// <summary>
        /// Hash of the last applied mode, search text, rarity and class. Starting at -1 lets the
        /// first real hash count as a change, although Initialize also forces the first pass.
        /// </summary>
        private int lastFilterHash = -1;
        private readonly CollectionSearchCache searchCache = new CollectionSearchCache();

        /// <summary>
        /// Parallel to the rarity dropdown options: index n of the dropdown maps to
        /// rarityFilterTypes[n], because both lists are filled in the same loop.
        /// </summary>
        private readonly List<RarityType> rarityFilterTypes = new List<RarityType>();
        /// <summary>
        /// Parallel to the class dropdown options in the same way. The starter class is skipped in
        /// both lists, so their indices stay aligned.
        /// </summary>
        private readonly List<CharacterClassType> characterClassFilterTypes = new List<CharacterClassType>();

        /// <summary>
        /// True while gamepad focus is in the left filter column. ApplyScreenInput toggles it on Y,
        /// and on B while already in the area.
        /// </summary>
        private bool inLeftArea;

        private readonly List<GameUIButton> verticalButtons = new List<GameUIButton>();

        /// <summary>
        /// Chooses where gamepad focus should land: first the mode dropdown in the filter area,
        /// then the remembered selection, then the first slot of the current mode. Indexing [0]
        /// requires each slot list to have at least one entry.
        /// </summary>
        public Selectable GetFirstGamepadSelectable()
        {
            if (inLeftArea)
            {
                return modeFilterDropdown.GetSelectable();
            }

            if (lastSelectable != null)
            {
                return lastSelectable;
            }

            switch (mode)
            {
                case Mode.Ability:
                    return abilityCollectionItems[0].FirstGamepadSelectable;

                case Mode.Augment:
                    return augmentCollectionItems[0].FirstGamepadSelectable;

                default:
                    return collectionItems[0].FirstGamepadSelectable;
            }
        }

        public bool IsConsumingInputs()
        {
            // Lets the owner tell whether the text search field is taking input, such as while the
            // player is typing.
            return textFilterInputFieldContainer.IsConsumingInputs();
        }

        /// <summary>
        /// UpdatePagination does nothing until Initialize has created paginationHelper.
        /// UpdateLoreButton runs regardless.
        /// </summary>
        void Update()
        {
            UpdatePagination();
            UpdateLoreButton();
        }

        private void UpdatePagination()
        {
            if (paginationHelper == null)
            {
                return;
            }
            
            // Filters are checked before rendering. A filter change calls SetPage(0, true), which
            // can raise RefreshNextTick, so the redraw can happen in the same frame.
            CheckFilterChanged();
            if (paginationHelper.RefreshNextTick)
            {
                RenderCurrentPage();
            }
        }
        
        private void UpdateLoreButton()
        {
            // Swaps the lore button label between its close and read texts, depending on whether
            // the full lore container is open.
            if (loreButton.TryGetLabel(out _, out LocalizeStringEvent locString))
            {
                locString.StringReference = loreFullContainer.activeSelf 
                    ? loreCloseLocString 
                    : loreReadLocString;
            }
        }

        public void Initialize(
            EntityHandle setPlayerEntHandle,
            PlayerCollectionsWrapper setPlayerCollectionsWrapper,
            IReadOnlyList<CharacterClassData> characterClassDataList,
            ClientAssetDB setClientAssetDb,
            EventDB setEventDb,
            LocalizationSystem.State.IReadonly setLocalizationRo)
        {
            // The mode is overwritten from the dropdown on each CheckFilterChanged call. This
            // value only matters until the first one runs.
            mode = initialMode;

            playerEntHandle = setPlayerEntHandle;
            originalPlayerCollectionsWrapper = setPlayerCollectionsWrapper;
            // Working copy that filters can remove entries from without touching the wrapper the
            // caller passed in.
            currentPlayerCollectionsWrapper = new PlayerCollectionsWrapper();
            originalPlayerCollectionsWrapper.CopyTo(currentPlayerCollectionsWrapper);
            localizationRo = setLocalizationRo;

            // The lambda adds cardUI as the second argument and reads OnVestigeIconHovered when
            // the icon is hovered, not when this is assigned.
            cardUI.OnVestigeIconHovered = (VestigeSetState set) =>
            {
                OnVestigeIconHovered?.Invoke(set, cardUI);
            };
            // On an unhover caused by the pointer rather than a navigation exit, hover falls back
            // to the card itself so the card's own hover state is raised again.
            cardUI.OnVestigeIconUnhovered = (bool fromNavExit) =>
            {
                OnVestigeIconUnhovered?.Invoke();
                if (!fromNavExit)
                {
                    OnCardHovered?.Invoke(cardUI);
                }
            };
            cardUI.OnVestigeIconGamepadCloseInputPressed = (VestigeIconUI _) =>
            {
                OnVestigeIconGamepadCloseInputPressed?.Invoke(cardUI);
            };
            // Copies the current delegate values. See the note on the public actions above.
            cardUI.OnCardHovered = OnCardHovered;
            cardUI.OnCardUnhovered = OnElementUnhovered;
            cardUI.OnCardXGenericPressed = OnCardXGenericPressed;
            cardUI.Initialize(setClientAssetDb, setEventDb, setLocalizationRo);
            cardUI.gameObject.SetActive(false);

            loreFullContainer.SetActive(false);
            loreButton.gameObject.SetActive(false);

            // The pooled list is returned when the using block ends, so SetOptions must take what
            // it needs from it within the block.
            using (GenericPools.GetList(out List<string> modeFilterOptionStrings))
            {
                modeFilterOptionStrings.Add(abilityHeaderLocString.GetLocalizedString());
                modeFilterOptionStrings.Add(vestigeHeaderLocString.GetLocalizedString());
                modeFilterOptionStrings.Add(consumableHeaderLocString.GetLocalizedString());
                modeFilterOptionStrings.Add(augmentHeaderLocString.GetLocalizedString());

                modeFilterDropdown.SetOptions(modeFilterOptionStrings);
                // The cast relies on Mode order matching the option order added just above.
                modeFilterDropdown.SetCurrentOption((int)initialMode);
                modeFilterDropdown.Close();

                rarityFilterTypes.Clear();
                System.Collections.Generic.List<string> rarityOptions = new System.Collections.Generic.List<string>();

                // Each RarityType value becomes one option, including A00_None, which is shown as
                // "all". Options with no name key become empty strings.
                foreach (RarityType rarityType in System.Enum.GetValues(typeof(RarityType)))
                {
                    rarityFilterTypes.Add(rarityType);
                    string option = rarityVisualData.GetNameKey(rarityType)?.GetLocalizedString() ?? string.Empty;
                    // The "all" label replaces the localized name for A00_None, which both
                    // predicates treat as "no rarity filter".
                    if (rarityType == RarityType.A00_None)
                    {
                        option = allFilterLocString.GetLocalizedString();
                    }

                    rarityOptions.Add(option);
                }

                rarityFilterDropdown.SetOptions(rarityOptions);
                rarityFilterDropdown.SetCurrentOption(0);
                rarityFilterDropdown.Close();

                characterClassFilterTypes.Clear();
                System.Collections.Generic.List<string> characterClassOptions = new System.Collections.Generic.List<string>();

                foreach (CharacterClassType characterClassType in System.Enum.GetValues(typeof(CharacterClassType)))
                {
                    // The starter class gets no option and no entry in characterClassFilterTypes,
                    // so the two lists stay the same length.
                    if (characterClassType == CharacterClassType.C06_StarterClass)
                    {
                        continue;
                    }

                    characterClassFilterTypes.Add(characterClassType);

                    // Takes the name key of the first class data entry with this type. If none
                    // matches, an empty key is passed to Localize.
                    string option = setLocalizationRo.Localize(characterClassDataList
                            .FirstOrDefault(item => item.ClassType == characterClassType)
                            ?.NameKey ?? string.Empty);
                    // The "all" label replaces the name for A00_None, which the predicates treat
                    // as "no class filter".
                    if (characterClassType == CharacterClassType.A00_None)
                    {
                        option = allFilterLocString.GetLocalizedString();
                    }

                    characterClassOptions.Add(option);
                }

                characterClassFilterDropdown.SetOptions(characterClassOptions);
                characterClassFilterDropdown.SetCurrentOption(0);
                characterClassFilterDropdown.Close();

                filterInputIconContainer.SetState(InputIconContainerUI.State.Inspect);

                // Vestige and consumable slots report both navigation entry and selection through
                // InnerOnItemSelected, so moving the gamepad onto a slot is reported the same way
                // as selecting it. Each slot starts hidden until a page is rendered.
                foreach (CollectionItemUI entry in collectionItems)
                {
                    entry.OnItemNavEntered = InnerOnItemSelected;
                    entry.OnItemSelected = InnerOnItemSelected;
                    entry.OnItemHovered = InnerOnItemHovered;
                    entry.OnItemUnhovered = OnElementUnhovered;
                    entry.Initialize(playerEntHandle, setClientAssetDb, setEventDb);
                    entry.gameObject.SetActive(false);
                }

                foreach (AbilityCollectionItemUI entry in abilityCollectionItems)
                {
                    entry.OnItemNavEntered = InnerOnItemSelected;
                    entry.OnItemSelected = InnerOnItemSelected;
                    entry.OnItemHovered = InnerOnItemHovered;
                    entry.OnItemUnhovered = OnElementUnhovered;
                    entry.Initialize(playerEntHandle, setClientAssetDb, setEventDb);
                    entry.gameObject.SetActive(false);
                }

                foreach (AugmentCollectionItemUI entry in augmentCollectionItems)
                {
                    // The augment selection delegate is copied here, so it has to be set before
                    // Initialize like the other copied delegates.
                    entry.OnAugmentSelected = OnAugmentSelected;
                    entry.OnItemNavEntered = InnerOnItemSelected;
                    entry.OnItemSelected = InnerOnItemSelected;
                    entry.OnItemHovered = InnerOnItemHovered;
                    entry.OnItemUnhovered = OnElementUnhovered;
                    entry.Initialize(playerEntHandle, setClientAssetDb, setEventDb);
                    entry.gameObject.SetActive(false);
                }

                // The four left-area controls form one vertical chain that wraps from the last
                // back to the first.
                verticalButtons.Clear();
                verticalButtons.Add(modeFilterDropdown);
                verticalButtons.Add(textFilterInputFieldContainer.Button);
                verticalButtons.Add(characterClassFilterDropdown);
                verticalButtons.Add(rarityFilterDropdown);
                NavigationHelper.SetButtonNavigation(
                    NavigationHelper.Axis.Vertical,
                    verticalButtons,
                    wrap: true);

                NavigationHelper.SetGridButtonAlternatingRows(collectionItems.Select(i => i.Button).ToList(), 4, 5);

                using(GenericPools.GetList(out List<GameUIButton> abilityAscensionButtons))
                using(GenericPools.GetList(out List<GameUIButton> augmentButtons))
                {
                    // Collects one ability button per augment slot, and all of that slot's augment
                    // buttons in order, into one flat list that is laid out as a two-column grid
                    // below.
                    foreach (var augmentItems in augmentCollectionItems)
                    {
                        abilityAscensionButtons.Add(augmentItems.AbilityItem.Button);
                        augmentButtons.AddRange(augmentItems.AugmentItems);
                    }

                    // One step per two-button grid row. For example, 20 augment buttons give 10
                    // rows, and an odd last button is not counted.
                    int itersNeeded = augmentButtons.Count / 2;

                    NavigationHelper.SetButtonNavigation(
                        NavigationHelper.Axis.Vertical,
                        abilityAscensionButtons,
                        wrap: true);
                    NavigationHelper.SetGridButtonNavigationWithNullElements(augmentButtons, 2);

                    // Links each row's first-column augment button (index i*2) to the ability
                    // button at i/5, and on rows where i % 5 == 0 links that ability back. With 10
                    // rows, rows 0 to 4 point at ability 0 and rows 5 to 9 at ability 1. Ability 0
                    // points back to row 0's augment button and ability 1 to row 5's. Rows past
                    // the end of either list are skipped.
                    for (int i = 0; i < itersNeeded; i ++)
                    {
                        GameUIButton abilityButton = null;
                        GameUIButton augmentButton = null;

                        int abilityIndex = i / 5;
                        if (abilityIndex >= 0 && abilityIndex < abilityAscensionButtons.Count)
                        {
                            abilityButton = abilityAscensionButtons[abilityIndex];
                        }
                        int augmentIndex = i * 2;
                        if (augmentIndex >= 0 && augmentIndex < augmentButtons.Count)
                        {
                            augmentButton = augmentButtons[augmentIndex];
                        }

                        if (abilityButton != null && augmentButton != null)
                        {
                            augmentButton.SetOverrideNavigation(null, null, abilityButton.GetSelectable(), null);

                            if (i % 5 == 0)
                            {
                                abilityButton.SetOverrideNavigation(null, null, null, augmentButton.GetSelectable());
                            }
                        }
                    }
                        
                    // Each ability slot adds its default button followed by its ascension buttons.
                    // The grid is then built row-first using the slot count.
                    using(GenericPools.GetList(out List<GameUIButton> buttons))
                    {
                        foreach (var item in abilityCollectionItems)
                        {
                            buttons.Add(item.DefaultAbilityItem.Button);
                            buttons.AddRange(item.AscensionItems.Select(ui => ui.Button));
                        }

                        NavigationHelper.SetGridButtonNavigationRowFirst(buttons, abilityCollectionItems.Count);

                        // Created last, because Update, CheckFilterChanged and RenderCurrentPage
                        // all do nothing while it is null.
                        paginationHelper = new PaginationHelper(leftButton, rightButton, paginationLocEvent);
                        // Forced so the first filtering pass and page setup run whatever the
                        // stored hash is.
                        CheckFilterChanged(true);
                    }
                }
            }
        }

        /// <summary>
        /// Swaps in a new source collection and a fresh working copy of it, then redraws the
        /// current page straight from that copy.
        /// </summary>
        public void RefreshCollectionsWrapper(PlayerCollectionsWrapper setPlayerCollectionsWrapper)
        {
            originalPlayerCollectionsWrapper = setPlayerCollectionsWrapper;
            currentPlayerCollectionsWrapper = new PlayerCollectionsWrapper();
            originalPlayerCollectionsWrapper.CopyTo(currentPlayerCollectionsWrapper);
            RenderCurrentPage();
        }

        /// <summary>
        /// Draws the slots for the current page. It hides every slot, then shows the ones that have
        /// data at offset CurrentPage * ItemsPerPage in the working copy. The card and lore are
        /// hidden too, because the hovered entry may no longer be on screen.
        /// </summary>
        public void RenderCurrentPage()
        {
            if (paginationHelper == null || currentPlayerCollectionsWrapper == null)
            {
                return;
            }

            // Cleared first so Update does not redraw again on the next frame, and so IsPageSetup
            // reports true from here on.
            paginationHelper.RefreshNextTick = false;

            cardUI.gameObject.SetActive(false);
            loreFullContainer.SetActive(false);
            loreButton.gameObject.SetActive(false);

            int currentPageIndex = paginationHelper.CurrentPage;
            int itemsPerPage = paginationHelper.ItemsPerPage;
            int itemCount = paginationHelper.NumItems;
            // For example, page 2 with 20 items per page starts at data index 40, so slot i shows
            // entry 40 + i.
            int startingDataIndex = itemsPerPage * currentPageIndex;
            foreach (var item in collectionItems)
            {
                item.gameObject.SetActive(false);
            }
            foreach (var item in abilityCollectionItems)
            {
                item.gameObject.SetActive(false);
            }
            foreach (var item in augmentCollectionItems)
            {
                item.gameObject.SetActive(false);
            }
            // With no items after filtering, every slot stays hidden and gamepad focus is not
            // moved.
            if (itemCount <= 0)
            {
                return;
            }

            List<PlayerCollectionsWrapper.VestigeWrapper> vestigeWrappers = currentPlayerCollectionsWrapper.vestigeWrappers;
            List<PlayerCollectionsWrapper.AbilityWrapper> abilityWrappers = currentPlayerCollectionsWrapper.abilityWrappers;
            List<PlayerCollectionsWrapper.ConsumableWrapper> consumableWrappers = currentPlayerCollectionsWrapper.consumableWrappers;

            if (mode == Mode.Ability)
            {
                for (int i = 0; i < abilityCollectionItems.Count; i ++)
                {
                    AbilityCollectionItemUI ui = abilityCollectionItems[i];
                    int collectionIndex = startingDataIndex + i;
                    if (collectionIndex < abilityWrappers.Count)
                    {
                        ui.Set(abilityWrappers[collectionIndex]);
                        ui.gameObject.SetActive(true);
                    }
                    else
                    {
                        ui.gameObject.SetActive(false);
                    }
                }
            }
            else if (mode == Mode.Augment)
            {
                // Augment slots draw from the ability wrapper list, the same one ability mode
                // uses.
                for (int i = 0; i < augmentCollectionItems.Count; i ++)
                {
                    AugmentCollectionItemUI ui = augmentCollectionItems[i];
                    int collectionIndex = startingDataIndex + i;
                    if (collectionIndex < abilityWrappers.Count)
                    {
                        ui.Set(abilityWrappers[collectionIndex]);
                        ui.gameObject.SetActive(true);
                    }
                    else
                    {
                        ui.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                // One slot set serves vestiges and consumables. Only the list that matches the
                // mode is read, and slots past its end are hidden.
                for (int i = 0; i < collectionItems.Count; i ++)
                {
                    CollectionItemUI ui = collectionItems[i];
                    int collectionIndex = startingDataIndex + i;

                    if (mode == Mode.Vestige && collectionIndex < vestigeWrappers.Count)
                    {
                        ui.Set(vestigeWrappers[collectionIndex]);
                    }
                    else if (mode == Mode.Consumable && collectionIndex < consumableWrappers.Count)
                    {
                        ui.Set(consumableWrappers[collectionIndex]);
                    }
                    else
                    {
                        ui.gameObject.SetActive(false);
                    }
                }
            }

            // Moves gamepad focus onto the newly drawn page, unless the player is working in the
            // filter column.
            if (!inLeftArea)
            {
                NavigationHelper.SetNavigationSelectable(GetFirstGamepadSelectable());
            }
        }
        
        public void ClearSearchCache()
        {
            // Drops stored search results. The filters only run again when the filter hash changes
            // or a pass is forced.
            searchCache.Clear();
        }

        /// <summary>
        /// Also wired to navigation entry, so moving onto a slot raises OnItemSelected with the
        /// current mode.
        /// </summary>
        private void InnerOnItemSelected(InventoryItemUI ui)
        {
            OnItemSelected?.Invoke(ui, mode);
        }

        private void InnerOnItemHovered(InventoryItemUI ui)
        {
            OnItemHovered?.Invoke(ui, mode);
        }

        /// <summary>
        /// Shows the detail card for a vestige or consumable, with its stats and the player's
        /// handle. Lore is offered only when the item is mastered, built from the item's
        /// localization table and flavor text key.
        /// </summary>
        public void SetCollectionVestigeOrConsumableHovered(EquipmentData equipmentData, EntityHandle itemEntHandle, bool isMastered, EquipmentDataLocalizationContext localizationContext)
        {
            cardUI.gameObject.SetActive(true);

            loreFullContainer.SetActive(false);
            loreButton.gameObject.SetActive(false);

            cardUI.Set(
                equipmentData, 
                itemEntHandle,
                equipmentData.GetEquipmentAttributeStatEntries(),
                isMastered,
                isActive: true,
                playerEntHandle: playerEntHandle,
                localizationContext: localizationContext);
            cardUI.SetGamepadHints(CardUI.GamepadHintFlags.ShowBHints | CardUI.GamepadHintFlags.ShowXHints);

            if (isMastered)
            {
                SetLore(new LocalizedString(equipmentData.GetLocTableName(), equipmentData.FlavorTextKey));
            }
            else
            {
                SetLore(null);
            }
        }

        public void SetCollectionAbilityHovered(AbilityData abilityData, AbilityUpgradeData abilityUpgradeData, AbilityDataLocalizationContext localizationContext)
        {
            cardUI.gameObject.SetActive(true);

            loreFullContainer.SetActive(false);
            loreButton.gameObject.SetActive(false);

            // Abilities without ascensions use the ascension layout with no upgrade. Otherwise the
            // given upgrade is shown when there is one, and the base ability when there is not.
            if (abilityData.Ascensions.Count == 0)
            {
                cardUI.SetForAscension(abilityData, null, default, playerEntHandle, false, localizationContext);
            }
            else
            {
                if (abilityUpgradeData != null)
                {
                    cardUI.Set(abilityUpgradeData, default, abilityData, playerEntHandle, false, localizationContext);
                }
                else
                {
                    cardUI.Set(abilityData, playerEntHandle, false, false, localizationContext);
                }
            }
            cardUI.SetGamepadHints(CardUI.GamepadHintFlags.ShowBHints | CardUI.GamepadHintFlags.ShowXHints | CardUI.GamepadHintFlags.NoInspectHintIfAnyElementSelected);

            // Abilities never offer lore here.
            SetLore(null);
        }

        /// <summary>
        /// A null string hides the lore button and leaves the lore text with an empty
        /// LocalizedString reference.
        /// </summary>
        private void SetLore(LocalizedString locString)
        {
            loreButton.gameObject.SetActive(locString != null);
            loreLocEvent.StringReference = locString ?? new LocalizedString();
        }

        /// <summary>
        /// Runs every frame from UpdatePagination. Header, background and dropdown states are
        /// refreshed on every call, but the costly recopy and filtering only run when the filter
        /// hash changes or a pass is forced.
        /// </summary>
        private void CheckFilterChanged(bool forceFilterChanged = false)
        {
            if (originalPlayerCollectionsWrapper == null || currentPlayerCollectionsWrapper == null || paginationHelper == null)
            {
                return;
            }

            // The mode always follows the dropdown. This cast depends on the Mode order matching
            // the option order.
            mode = (Mode)modeFilterDropdown.CurrentOptionIndex;

            switch (mode)
            {
                case Mode.Vestige:
                    headerLocEvent.StringReference = vestigeHeaderLocString;
                    mainBgImage.sprite = vestigeBgSprite;
                    break;
                case Mode.Ability:
                    headerLocEvent.StringReference = abilityHeaderLocString;
                    mainBgImage.sprite = abilityBgSprite;
                    break;
                case Mode.Consumable:
                    headerLocEvent.StringReference = consumableHeaderLocString;
                    mainBgImage.sprite = consumableBgSprite;
                    break;
                case Mode.Augment:
                    headerLocEvent.StringReference = augmentHeaderLocString;
                    mainBgImage.sprite = abilityBgSprite;
                    break;
            }

            // The rarity filter does not apply to abilities or augments, and the class filter does
            // not apply to consumables. The matching predicates ignore those values, and the
            // dropdowns are shown disabled and made non-interactable.
            rarityFilterDropdown.SetState(mode == Mode.Ability || mode == Mode.Augment
                    ? GameUIButton.StateType.Disabled
                    : GameUIButton.StateType.Enabled,
                false);
            rarityFilterDropdown.Button.interactable = rarityFilterDropdown.State == GameUIButton.StateType.Enabled;
            characterClassFilterDropdown.SetState(mode == Mode.Consumable 
                    ? GameUIButton.StateType.Disabled
                    : GameUIButton.StateType.Enabled,
                false);
            characterClassFilterDropdown.Button.interactable = characterClassFilterDropdown.State == GameUIButton.StateType.Enabled;

            // Lowercased and trimmed, so text that differs only in case or in spaces at either end
            // gives the same hash and the same search.
            string searchTerm = textFilterInputFieldContainer.Text.ToLower().Trim();

            int rarityIndex = rarityFilterDropdown.CurrentOptionIndex;
            Log.Assert(LogGroups.UI, rarityIndex < rarityFilterTypes.Count);
            // The dropdown index maps to an enum value through the parallel list built in
            // Initialize.
            RarityType rarityType = rarityFilterTypes[rarityIndex];

            int characterClassIndex = characterClassFilterDropdown.CurrentOptionIndex;
            Log.Assert(LogGroups.UI, characterClassIndex < characterClassFilterTypes.Count);
            CharacterClassType characterClassType = characterClassFilterTypes[characterClassIndex];

            // Rarity and class values go into the hash even in modes that ignore them, so changing
            // a disabled dropdown still counts as a change.
            VerifyHash filterHash = new VerifyHash();
            filterHash.Advance((int)mode);
            filterHash.Advance(searchTerm);
            filterHash.Advance((int)rarityType);
            filterHash.Advance((int)characterClassType);
            int filterHashValue = filterHash.hash;
            if (lastFilterHash == filterHashValue && !forceFilterChanged)
            {
                return;
            }
            lastFilterHash = filterHashValue;

            // Starts again from the unfiltered source each time, so filters are always applied to
            // the full data and never stacked on an earlier result.
            originalPlayerCollectionsWrapper.CopyTo(currentPlayerCollectionsWrapper);

            if (mode == Mode.Vestige)
            {
                currentPlayerCollectionsWrapper.vestigeWrappers.RemoveAll(
                    item => !DoesVestigePassFilter(item, searchTerm, rarityType, characterClassType));
                // The page size is the number of slots for the mode, and the item count is the
                // number of wrappers left after filtering.
                paginationHelper.Initialize(collectionItems.Count, currentPlayerCollectionsWrapper.vestigeWrappers.Count);
            }
            else if (mode == Mode.Ability)
            {
                currentPlayerCollectionsWrapper.abilityWrappers.RemoveAll(
                    item => !DoesAbilityPassFilter(item, searchTerm, characterClassType));
                paginationHelper.Initialize(abilityCollectionItems.Count, currentPlayerCollectionsWrapper.abilityWrappers.Count);
            }
            else if (mode == Mode.Consumable)
            {
                currentPlayerCollectionsWrapper.consumableWrappers.RemoveAll(
                    item => !DoesConsumablePassFilter(item, searchTerm, rarityType));
                paginationHelper.Initialize(collectionItems.Count, currentPlayerCollectionsWrapper.consumableWrappers.Count);
            }
            else if (mode == Mode.Augment)
            {
                currentPlayerCollectionsWrapper.abilityWrappers.RemoveAll(
                    item => !DoesAbilityPassFilter(item, searchTerm, characterClassType));
                paginationHelper.Initialize(augmentCollectionItems.Count, currentPlayerCollectionsWrapper.abilityWrappers.Count);
            }

            // Any filter change goes back to the first page.
            paginationHelper.SetPage(0, true);
        }

        private bool DoesVestigePassFilter(PlayerCollectionsWrapper.VestigeWrapper item, string searchTerm, RarityType rarityType, CharacterClassType characterClassType)
        {
            // An empty search term passes every item. A00_None passes every rarity and every
            // class. All three checks must pass.
            bool passSearchTerm = string.IsNullOrEmpty(searchTerm) || searchCache.HasSearchTerm(item.equipmentData, searchTerm, localizationRo);
            bool passRarity = rarityType == RarityType.A00_None || item.equipmentData.Rarity == rarityType;
            bool passCharacterClass = characterClassType == CharacterClassType.A00_None ||
                                      item.equipmentData.CharacterClassFilter.Contains(characterClassType);
            return passSearchTerm && passRarity && passCharacterClass;
        }

        /// <summary>
        /// Used for both ability and augment modes. The rarity filter is not checked.
        /// </summary>
        private bool DoesAbilityPassFilter(PlayerCollectionsWrapper.AbilityWrapper item, string searchTerm, CharacterClassType characterClassType)
        {
            bool passSearchTerm = string.IsNullOrEmpty(searchTerm) || searchCache.HasSearchTerm(item.abilityData, searchTerm, localizationRo);
            bool passCharacterClass = characterClassType == CharacterClassType.A00_None ||
                                      item.abilityData.CharacterClassType == characterClassType;
            return passSearchTerm && passCharacterClass;
        }

        /// <summary>
        /// The class filter is not checked for consumables.
        /// </summary>
        private bool DoesConsumablePassFilter(PlayerCollectionsWrapper.ConsumableWrapper item, string searchTerm, RarityType rarityType)
        {
            bool passSearchTerm = string.IsNullOrEmpty(searchTerm) || searchCache.HasSearchTerm(item.consumableData, searchTerm, localizationRo);
            bool passRarity = rarityType == RarityType.A00_None || item.consumableData.Rarity == rarityType;
            return passSearchTerm && passRarity;
        }

        public bool ShouldAnimate(List<EquipmentData> vestigesMasteredThisRun)
        {
            return animationController.ShouldAnimate(vestigesMasteredThisRun);
        }

        public void Animate(List<EquipmentData> vestigesMasteredThisRun, System.Action onAnimationFinished)
        {
            animationController.BeginAnimation(vestigesMasteredThisRun, this, onAnimationFinished);
        }

        /// <summary>
        /// Moves to the first page that holds any of the given vestiges, then runs UpdatePagination
        /// so the page can be drawn before animating. If none are found, the page is left
        /// unchanged.
        /// </summary>
        public void PrepareForAnimation(List<EquipmentData> vestigesMasteredThisRun)
        {
            using (GenericPools.GetList(out List<int> results))
            {
                GetPagesForVestigesWithoutFiltering(vestigesMasteredThisRun, results);
                if (results.Count > 0)
                {
                    paginationHelper?.SetPage(results[0], false);
                    UpdatePagination();
                }
            }
        }

        /// <summary>
        /// Appends to results the distinct page indices of the given vestiges, in their position
        /// order within the unfiltered source. For example, with 20 items per page, entries at
        /// positions 3, 45 and 50 give pages 0 and 2. The page size is the one currently held by
        /// paginationHelper.
        /// </summary>
        public void GetPagesForVestigesWithoutFiltering(List<EquipmentData> vestiges, List<int> results)
        {
            if (paginationHelper == null)
            {
                return;
            }

            if (originalPlayerCollectionsWrapper == null)
            {
                return;
            }

            List<PlayerCollectionsWrapper.VestigeWrapper> vestigeWrappers = originalPlayerCollectionsWrapper.vestigeWrappers;
            for (int i = 0; i < vestigeWrappers.Count; i++)
            {
                PlayerCollectionsWrapper.VestigeWrapper item = vestigeWrappers[i];
                if (vestiges.Contains(item.equipmentData))
                {
                    int page = i / paginationHelper.ItemsPerPage;
                    if (!results.Contains(page))
                    {
                        results.Add(page);
                    }
                }
            }
        }

        public void SetPage(int page)
        {
            if (paginationHelper == null)
            {
                return;
            }

            // Uses the same false argument as PrepareForAnimation, whereas filter changes pass
            // true.
            paginationHelper.SetPage(page, false);
        }

        /// <summary>
        /// False before Initialize, and also while a redraw is still pending. True once
        /// RenderCurrentPage has run for the current page.
        /// </summary>
        public bool IsPageSetup()
        {
            if (paginationHelper == null)
            {
                return false;
            }

            return !paginationHelper.RefreshNextTick;
        }

        /// <summary>
        /// Appends the visible vestige or consumable slots whose item is in the given list. Results
        /// are not cleared first.
        /// </summary>
        public void GetCollectionItemUIsRequiringAnimation(List<EquipmentData> vestiges, List<CollectionItemUI> results)
        {
            foreach (CollectionItemUI ui in collectionItems)
            {
                if (vestiges.Contains(ui.ItemData))
                {
                    results.Add(ui);
                }
            }
        }

        /// <summary>
        /// Finds the slot that shows the card's current entry, so focus can return to it after
        /// leaving the card or the filter area. In ability mode an ascension match returns that
        /// ascension's own selectable. In augment mode both the ability match and an upgrade match
        /// return the slot's first selectable. Returns null if no slot matches.
        /// </summary>
        private Selectable GetCurrentCardSelectable()
        {
            switch (mode)
            {
                case Mode.Vestige:
                case Mode.Consumable:
                {
                    foreach (CollectionItemUI ui in collectionItems)
                    {
                        if (ui.ItemData == cardUI.ItemData)
                        {
                            return ui.FirstGamepadSelectable;
                        }
                    }

                    break;
                }

                case Mode.Ability:
                {
                    foreach (AbilityCollectionItemUI ui in abilityCollectionItems)
                    {
                        if (ui.DefaultAbilityItem.AbilityData == cardUI.AbilityData)
                        {
                            return ui.FirstGamepadSelectable;
                        }

                        foreach (CollectionItemUI ascension in ui.AscensionItems)
                        {
                            if (ascension.AbilityData == cardUI.AbilityData)
                            {
                                return ascension.FirstGamepadSelectable;
                            }
                        }
                    }

                    break;
                }

                case Mode.Augment:
                {
                    foreach (AugmentCollectionItemUI ui in augmentCollectionItems)
                    {
                        if (ui.AbilityItem.AbilityData == cardUI.AbilityData)
                        {
                            return ui.FirstGamepadSelectable;
                        }

                        foreach (AbilityUpgradeData upgradeData in ui.AbilityUpgradeDatas)
                        {
                            if (upgradeData == cardUI.AbilityUpgradeData)
                            {
                                return ui.FirstGamepadSelectable;
                            }
                        }
                    }
                    break;
                }
            }

            return null;
        }

        /// <summary>
        /// Tries handlers in a fixed priority order and returns true once one consumes the input.
        /// The order is: the text field, then the slots, then the dropdowns, then paging, then the
        /// card and lore, then the area toggle. No input is handled while the end-run animation
        /// plays.
        /// </summary>
        public bool ApplyScreenInput(InputSignal inputSignal)
        {
            if (animationController.IsAnimationInProgress)
            {
                return false;
            }
            
            // Checked first so that while typing, keys are not also taken by slots, paging or the
            // area toggle.
            if (textFilterInputFieldContainer.ApplyScreenInput(inputSignal, null))
            {
                return true;
            }

            foreach (CollectionItemUI item in collectionItems)
            {
                if (item.ApplyScreenInput(inputSignal))
                {
                    return true;
                }
            }
            foreach (AbilityCollectionItemUI item in abilityCollectionItems)
            {
                if (item.ApplyScreenInput(inputSignal))
                {
                    return true;
                }
            }
            foreach (AugmentCollectionItemUI item in augmentCollectionItems)
            {
                if (item.ApplyScreenInput(inputSignal))
                {
                    return true;
                }
            }

            // For each dropdown, closing an open one takes priority over handling it as a button
            // press.
            if (modeFilterDropdown.TryClose(inputSignal) ||
                modeFilterDropdown.ApplyScreenInput(inputSignal, null))
            {
                return true;
            }

            if (rarityFilterDropdown.TryClose(inputSignal) ||
                rarityFilterDropdown.ApplyScreenInput(inputSignal, null))
            {
                return true;
            }

            if (characterClassFilterDropdown.TryClose(inputSignal) ||
                characterClassFilterDropdown.ApplyScreenInput(inputSignal, null))
            {
                return true;
            }

            if (leftButton.TryTrigger(inputSignal) || inputSignal.InputName == GameInputName.LTGeneric)
            {
                paginationHelper?.PaginateLeft();
                return true;
            }

            if (rightButton.TryTrigger(inputSignal) || inputSignal.GetDidPressThisFrame(GameInputName.RTGeneric))
            {
                paginationHelper?.PaginateRight();
                return true;
            }

            // B while a card element is selected leaves the card. Focus goes back to
            // lastSelectable, which the X branch below stored, through GetFirstGamepadSelectable,
            // and then the stored value is cleared.
            if (inputSignal.GetDidPressThisFrame(GameInputName.BGeneric) && cardUI.IsAnyElementNavigationSelected(out _, out _))
            {
                OnElementUnhovered?.Invoke();
                NavigationHelper.SetNavigationSelectable(GetFirstGamepadSelectable());
                lastSelectable = null;
                return true;
            }

            if (cardUI.ApplyScreenInput(inputSignal))
            {
                return true;
            }

            // X moves focus into the card's tooltips, but only when the card is visible and has
            // some. The current slot is remembered so B can return to it.
            if (inputSignal.GetDidPressThisFrame(GameInputName.XGeneric) && cardUI.gameObject.activeSelf && cardUI.HasAnyTooltips())
            {
                OnElementUnhovered?.Invoke();
                lastSelectable = GetCurrentCardSelectable();
                NavigationHelper.SetNavigationSelectable(cardUI.Button.GetSelectable());
                return true;
            }

            // R3 only opens or closes the lore while the lore button is visible.
            if (loreButton.TryTrigger(inputSignal) || 
                (loreButton.gameObject.activeSelf && inputSignal.InputName == GameInputName.R3Generic))
            {
                loreFullContainer.SetActive(!loreFullContainer.activeSelf);
                return true;
            }

            // Y toggles between the slots and the filter column, and B also leaves the column. All
            // dropdowns are closed so none stays open across the switch.
            if (inputSignal.GetDidPressThisFrame(GameInputName.YGeneric) ||
                (inLeftArea && inputSignal.InputName == GameInputName.BGeneric))
            {
                modeFilterDropdown.Close();
                rarityFilterDropdown.Close();
                characterClassFilterDropdown.Close();
                OnElementUnhovered?.Invoke();

                // Going right to left: the current slot is stored first, and focus then goes to
                // the mode dropdown because inLeftArea is already true when
                // GetFirstGamepadSelectable runs.
                if (!inLeftArea)
                {
                    lastSelectable = GetCurrentCardSelectable();
                }

                inLeftArea = !inLeftArea;
                filterInputIconContainer.SetState(inLeftArea ? 
                    InputIconContainerUI.State.ShowBCancel :
                    InputIconContainerUI.State.Inspect);
                NavigationHelper.SetNavigationSelectable(GetFirstGamepadSelectable());

                // Going left to right: GetFirstGamepadSelectable has just returned the stored
                // slot, so it is cleared only after focus has moved there.
                if (!inLeftArea)
                {
                    lastSelectable = null;
                }

                return true;
            }

            return false;
        }
    }
}
