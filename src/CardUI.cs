/*
 * A card fills its name, description and mastered mark through one of several Set overloads. Each
 * overload goes through Show, which records the data shown and hides every vestige icon, and only
 * the equipment overload then hands sets to the icons. Each frame, Update recomputes which hint
 * objects show from the flags and from whether an icon holds navigation focus. ApplyScreenInput
 * routes hover, exit, B and X inputs to the card's callbacks.
 */
using System;
using System.Collections.Generic;
using LansaLix.Ares;
using LansaLix.EcsEventSystem;
using LansaLix.SharedDataLoader;
using UnityEngine;
using UnityEngine.Localization.Components;

namespace LansaLix
{
    /// <summary>
    /// The detail card of an item or ability: its name and description, whether it is mastered,
    /// and its vestige sets, whose icons give tooltips on hover. The card's hints tell which
    /// gamepad buttons work on it.
    /// </summary>
    public sealed class CardUI : MonoBehaviour
    {
        /// <summary>
        /// Bit flags that combine with |; NoInspectHintIfAnyElementSelected only hides the X hints
        /// while an icon is selected.
        /// </summary>
        [Flags]
        public enum GamepadHintFlags
        {
            None = 0,
            ShowBHints = 1,
            ShowXHints = 2,
            NoInspectHintIfAnyElementSelected = 4,
        }

        [SerializeField] private GameUIButton button;
        [SerializeField] private LocalizeStringEvent nameLocEvent;
        [SerializeField] private LocalizeStringEvent descriptionLocEvent;
        [SerializeField] private GameObject masteredObject;
        [SerializeField] private GameObject bHints;
        [SerializeField] private GameObject xHints;
        [SerializeField] private List<VestigeIconUI> vestigeIcons = new List<VestigeIconUI>();

        public Action<VestigeSetState> OnVestigeIconHovered;
        public Action<bool> OnVestigeIconUnhovered;
        public Action<VestigeIconUI> OnVestigeIconGamepadCloseInputPressed;
        public Action<CardUI> OnCardHovered;
        public Action OnCardUnhovered;
        public Action<CardUI> OnCardXGenericPressed;

        private GamepadHintFlags gamepadHintFlags;

        public GameUIButton Button => button;
        public IItemable ItemData { get; private set; }
        public AbilityData AbilityData { get; private set; }
        public AbilityUpgradeData AbilityUpgradeData { get; private set; }

        private void Update()
        {
            bool anySelected = IsAnyElementNavigationSelected(out _, out _);
            // B hints need ShowBHints and a selected visible icon. X hints need ShowXHints and at
            // least one visible icon, and they are hidden while an icon is selected if
            // NoInspectHintIfAnyElementSelected is also set.
            bHints.SetActive((gamepadHintFlags & GamepadHintFlags.ShowBHints) != 0 && anySelected);
            xHints.SetActive((gamepadHintFlags & GamepadHintFlags.ShowXHints) != 0 && HasAnyTooltips()
                && !(anySelected && (gamepadHintFlags & GamepadHintFlags.NoInspectHintIfAnyElementSelected) != 0));
        }

        public void Initialize(ClientAssetDB clientAssetDb, EventDB eventDb, LocalizationSystem.State.IReadonly localizationRo)
        {
            // Only hides the vestige icons; the assets, events and localization passed in are not
            // used here.
            foreach (VestigeIconUI icon in vestigeIcons)
            {
                icon.gameObject.SetActive(false);
            }
        }

        public void Set(EquipmentData equipmentData, EntityHandle itemEntHandle, IReadOnlyList<StatEntryData> statEntries, bool isMastered,
            bool isActive, EntityHandle playerEntHandle, EquipmentDataLocalizationContext localizationContext)
        {
            // Equipment has no ability or upgrade, so ItemData holds the equipment and both
            // ability fields are cleared.
            Show(equipmentData, null, null, equipmentData.NameKey, equipmentData.DescriptionKey, typeof(EquipmentData), isMastered);
            IReadOnlyList<VestigeSetData> setDatas = equipmentData.GetVestigeSetDatas();
            // Only the first min(icons, sets) icons receive a set: with 3 icons and 2 sets, icons
            // 0 and 1 get one, and icon 2 stays hidden from Show.
            for (int i = 0; i < vestigeIcons.Count && i < setDatas.Count; i++)
            {
                vestigeIcons[i].Set(new VestigeSetState(setDatas[i]));
            }
        }

        public void Set(AbilityUpgradeData abilityUpgradeData, EntityHandle upgradeEntHandle, AbilityData abilityData, EntityHandle playerEntHandle,
            bool isActive, AbilityDataLocalizationContext localizationContext)
        {
            // The text comes from the upgrade, while AbilityData keeps the parent ability; the
            // card is never shown as mastered.
            Show(null, abilityData, abilityUpgradeData, abilityUpgradeData.NameKey, abilityUpgradeData.DescriptionKey, typeof(AbilityUpgradeData), false);
        }

        public void Set(AbilityData abilityData, EntityHandle playerEntHandle, bool isActive, bool isMastered, AbilityDataLocalizationContext localizationContext)
        {
            Show(null, abilityData, null, abilityData.NameKey, abilityData.DescriptionKey, typeof(AbilityData), isMastered);
        }

        /// <summary>
        /// An ascension of an ability, with the upgrade taken on it, if any.
        /// </summary>
        public void SetForAscension(AbilityData abilityData, AbilityUpgradeData abilityUpgradeData, EntityHandle upgradeEntHandle, EntityHandle playerEntHandle,
            bool isActive, AbilityDataLocalizationContext localizationContext)
        {
            // Unlike the plain upgrade card, the text comes from the ability, and the upgrade is
            // still recorded in AbilityUpgradeData.
            Show(null, abilityData, abilityUpgradeData, abilityData.NameKey, abilityData.DescriptionKey, typeof(AbilityData), false);
        }

        public void SetGamepadHints(GamepadHintFlags flags)
        {
            // Replaces all earlier flags; the change takes effect at the next Update.
            gamepadHintFlags = flags;
        }

        public bool HasAnyTooltips()
        {
            // An icon counts as a tooltip only while its object is active, so the hiding in Show
            // turns this false.
            return vestigeIcons.Exists(icon => icon.gameObject.activeSelf);
        }

        public bool IsAnyElementNavigationSelected(out VestigeIconUI selectedIcon, out int selectedIndex)
        {
            // Finds the first active icon whose selectable holds navigation focus; when none does,
            // the index is -1 and the icon is null.
            selectedIndex = vestigeIcons.FindIndex(icon => icon.gameObject.activeSelf && NavigationHelper.IsCurrentlySelectedInNavigation(icon.Button.GetSelectable()));
            selectedIcon = selectedIndex >= 0 ? vestigeIcons[selectedIndex] : null;
            return selectedIcon != null;
        }

        /// <summary>
        /// Hovering a vestige icon shows its set; leaving it says whether navigation left. X on
        /// the card inspects it, B on a selected icon closes its tooltip.
        /// </summary>
        public bool ApplyScreenInput(InputSignal inputSignal)
        {
            if (!gameObject.activeInHierarchy)
            {
                return false;
            }
            foreach (VestigeIconUI icon in vestigeIcons)
            {
                // Hidden icons and inputs from other UI components are skipped, so each icon
                // answers only to inputs aimed at it.
                if (!icon.gameObject.activeSelf || !icon.Button.IsGameUIComponent(inputSignal.GameUI))
                {
                    continue;
                }
                switch (inputSignal.InputName)
                {
                    case GameInputName.PointerEnter:
                    case GameInputName.NavEnter:
                        OnVestigeIconHovered?.Invoke(icon.State);
                        return true;
                    case GameInputName.PointerExit:
                    case GameInputName.NavExit:
                        // True when navigation moved focus away, false when the pointer left.
                        OnVestigeIconUnhovered?.Invoke(inputSignal.InputName == GameInputName.NavExit);
                        return true;
                    case GameInputName.BGeneric:
                        OnVestigeIconGamepadCloseInputPressed?.Invoke(icon);
                        return true;
                }
            }
            // Reached only when no icon used the input; the card's own button handles pointer
            // hover and X, and any other input falls through to false.
            if (button.IsGameUIComponent(inputSignal.GameUI))
            {
                switch (inputSignal.InputName)
                {
                    case GameInputName.PointerEnter:
                        OnCardHovered?.Invoke(this);
                        return true;
                    case GameInputName.PointerExit:
                        OnCardUnhovered?.Invoke();
                        return true;
                    case GameInputName.XGeneric:
                        OnCardXGenericPressed?.Invoke(this);
                        return true;
                }
            }
            return false;
        }

        private void Show(IItemable itemData, AbilityData abilityData, AbilityUpgradeData abilityUpgradeData, string nameKey, string descriptionKey, Type dataType, bool isMastered)
        {
            ItemData = itemData;
            AbilityData = abilityData;
            AbilityUpgradeData = abilityUpgradeData;
            LocalizationHelper.SetLocalization(nameLocEvent, nameKey, dataType);
            LocalizationHelper.SetLocalization(descriptionLocEvent, descriptionKey, dataType);
            masteredObject.SetActive(isMastered);
            foreach (VestigeIconUI icon in vestigeIcons)
            {
                // Every icon is hidden on each Set; the equipment overload is the one that assigns
                // sets afterwards.
                icon.gameObject.SetActive(false);
            }
        }
    }
}
