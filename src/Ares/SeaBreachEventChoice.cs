/*
 * Defines a sea-breach event asset and its choices, plus a runtime snapshot of one choice.
 * SeaBreachEventData holds localized name and description keys, a list of SeaBreachEventChoice
 * entries, icon and background addresses, and two chance integers. Each choice names an
 * interactable asset and holds keys for its name, its result text and the updated event
 * description. SeaBreachEventChoiceState binds a choice to an entity handle and a flag for whether
 * the choice is available in the current state; its setters are private, so a built state cannot
 * be changed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace LansaLix.Ares
{
    public sealed class SeaBreachEventChoiceState
    {
        public SharedSOs.SeaBreachEventChoice EventChoice { get; private set; }
        /// <summary>
        /// Defaults to InvalidEntity for an instance not built by Create.
        /// </summary>
        public EntityHandle EventChoiceInteractableHandle { get; private set; } = EntityHandle.InvalidEntity;
        public bool IsAvailableInCurrentState { get; private set; }

        /// <summary>
        /// Asserts that the handle is valid before building the state; the private setters keep
        /// these three values fixed once it is returned.
        /// </summary>
        public static SeaBreachEventChoiceState Create(SharedSOs.SeaBreachEventChoice setEventChoice, EntityHandle setEventChoiceInteractableHandle,
            bool setIsAvailableInCurrentState)
        {
            Log.Assert(LogGroups.Gameplay, setEventChoiceInteractableHandle.IsValid, "Expected setEventChoiceInteractableHandle to be valid");
            return new SeaBreachEventChoiceState
            {
                EventChoice = setEventChoice,
                EventChoiceInteractableHandle = setEventChoiceInteractableHandle,
                IsAvailableInCurrentState = setIsAvailableInCurrentState
            };
        }
    }
}

namespace LansaLix.Ares.SharedSOs
{
    [Serializable]
    public sealed class SeaBreachEventChoice
    {
        [SerializeField, AssertNotNull]
        private InteractableData choiceInteractableReference;
        
        [SerializeField, Localize(false)]
        private string choiceName = string.Empty;
        [SerializeField, Localize(false)]
        private string resultText = string.Empty;
        [SerializeField, Localize(false)]
        private string updatedEventDescription = string.Empty;
        
        public string ChoiceNameKey => choiceName;
        public string ResultTextKey => resultText;
        public string UpdatedEventDescriptionKey => updatedEventDescription;
        public InteractableData ChoiceInteractableReference => choiceInteractableReference;

    }

    public sealed class SeaBreachEventData : BaseData, INameable, IDescribeable
    {
        [SerializeField, Localize(false)]
        private string eventDisplayName = string.Empty;
        [SerializeField, Localize(false), Description]
        private string eventDescription = string.Empty;
        [SerializeField, AssertNotNull]
        private List<SeaBreachEventChoice> eventChoices = new();
        [SerializeField] private AssetReferenceSprite assetAddressIcon = null;
        [SerializeField] private AssetReference assetAddressBackgroundPrefab = null;
        [SerializeField] private int baseChance;
        [SerializeField] private int chanceAdjustmentOnFailure;

        public string NameKey => eventDisplayName;
        public string DescriptionKey => eventDescription;
        public string DebugName => $"{nameof(SeaBreachEventChoice)}-{name} ({NameKey} {Guid})";
        /// <summary>
        /// Exposed as a read-only view, though the underlying serialized list is the same object.
        /// </summary>
        public IReadOnlyList<SeaBreachEventChoice> EventChoices => eventChoices;
        /// <summary>
        /// Both address properties give an empty string when the reference is unset or its runtime
        /// key is not a string.
        /// </summary>
        public string AssetAddressIcon => assetAddressIcon?.RuntimeKey as string ?? string.Empty;
        public string AssetAddressBackgroundPrefab => assetAddressBackgroundPrefab?.RuntimeKey as string ?? string.Empty;
        public int BaseChance => baseChance;
        public int ChanceAdjustmentOnFailure => chanceAdjustmentOnFailure;
    }
}
