/*
 * Defines sea-breach events as serialized data. Each event has localization keys for its name and
 * description, an ordered list of choices, addressable references for an icon and a background
 * prefab, and two integer chance values. Each choice holds keys for its name, its result text and
 * an optional replacement event description, plus the interactable it is tied to. Everything is
 * exposed read-only, and the chance values are passed through without any calculation here.
 */
using System.Collections.Generic;
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    [System.Serializable]
    public sealed class SeaBreachEventChoice
    {
        [SerializeField, Localize(false)]
        private string choiceName = string.Empty;
        
        [SerializeField, Localize(false)]
        private string resultText = string.Empty;
        
        // Only populated if we need to override we need to update the parent SEA_EVENT description
        // In _most_ cases, this should be empty/not set
        [SerializeField, Localize(false)]
        private string updatedEventDescription = string.Empty;
        
        [SerializeField, AssertNotNull]
        private InteractableData choiceInteractableReference;

        /// <summary>
        /// These properties return the raw localization keys, not resolved display text.
        /// </summary>
        public string ChoiceNameKey => choiceName;
        public string ResultTextKey => resultText;
        public string UpdatedEventDescriptionKey => updatedEventDescription;
        public InteractableData ChoiceInteractableReference => choiceInteractableReference;
    }

    /// <summary>
    /// Implements INameable and IDescribeable through NameKey and DescriptionKey, which map to the
    /// display-name and description fields.
    /// </summary>
    public sealed class SeaBreachEventData : BaseData, INameable, IDescribeable
    {
        [SerializeField, Localize(false)]
        private string eventDisplayName = string.Empty;
        
        [SerializeField, Localize(false), Description]
        private string eventDescription = string.Empty;

        [SerializeField, AssertNotNull]
        private List<SeaBreachEventChoice> eventChoices = new List<SeaBreachEventChoice>();
        
        [SerializeField]
        private AssetReferenceSprite assetAddressIcon;

        [SerializeField]
        private AssetReference assetAddressBackgroundPrefab;

        [SerializeField]
        private int baseChance;

        [SerializeField]
        private int chanceAdjustmentOnFailure;

        public string NameKey => eventDisplayName;
        public string DescriptionKey => eventDescription;

        /// <summary>
        /// Combines the asset name, the name key and the Guid into one string for identifying this
        /// event in logs.
        /// </summary>
        public string DebugName => $"{nameof(SeaBreachEventChoice)}-{name} ({NameKey} {Guid})";
        /// <summary>
        /// Exposes the choices as IReadOnlyList, so callers cannot add or remove entries through
        /// this property.
        /// </summary>
        public IReadOnlyList<SeaBreachEventChoice> EventChoices => eventChoices;
        /// <summary>
        /// Gives an empty string when no reference is assigned or when its RuntimeKey is not a
        /// string. Callers therefore get a non-null address in both cases.
        /// </summary>
        public string AssetAddressIcon => assetAddressIcon?.RuntimeKey as string ?? string.Empty;
        public string AssetAddressBackgroundPrefab => assetAddressBackgroundPrefab?.RuntimeKey as string ?? string.Empty;
        public int BaseChance => baseChance;
        public int ChanceAdjustmentOnFailure => chanceAdjustmentOnFailure;
    }
}
