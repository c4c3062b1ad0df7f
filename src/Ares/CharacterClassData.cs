/*
 * Holds the setup for one character class: its text keys, a difficulty rating, a light-bar colour,
 * sprite references for the selection screens and icons at four sizes, and the default status
 * effects, stats, starter abilities, equipment and unlock conditions of the class. Every public
 * member is a read-only getter over a serialized field, so values come from the asset as edited in
 * the Unity inspector and nothing here changes them at run time. Sprite references are turned into
 * string keys on each read, and lists are handed out through read-only interfaces without copying.
 */
using UnityEngine;
using FixedPointy;

namespace LansaLix.Ares {

    /// <summary>
    /// Guid, used in DebugName, is not declared in this class, so it is inherited through BaseData;
    /// NameKey is what satisfies INameable.
    /// </summary>
    public sealed class CharacterClassData : BaseData, INameable {

        [UnityEngine.SerializeField, Localize(false)]
        private string className = string.Empty;

        [UnityEngine.SerializeField, Localize(false), Description]
        private string description = string.Empty;

        [UnityEngine.SerializeField, Localize(false), Description]
        private string unlockDescription = string.Empty;

        [UnityEngine.SerializeField]
        private CharacterClassType classType;

        /// <summary>
        /// No range is enforced; the getter returns whatever integer was entered for the asset.
        /// </summary>
        [UnityEngine.SerializeField]
        private int classDifficultyRating;

        /// <summary>
        /// An asset that never sets this colour gets white.
        /// </summary>
        [UnityEngine.SerializeField]
        private Color lightBarColor = Color.white;

        /// <summary>
        /// Kept as addressable sprite references; the getters below expose only their string keys,
        /// never loaded sprites.
        /// </summary>
        [UnityEngine.SerializeField]
        private UnityEngine.AddressableAssets.AssetReferenceSprite assetAddressClassSelectIcon;

        [UnityEngine.SerializeField]
        private UnityEngine.AddressableAssets.AssetReferenceSprite assetAddressClassSelectTopBanner;

        [UnityEngine.SerializeField]
        private UnityEngine.AddressableAssets.AssetReferenceSprite assetAddressClassSelectBackground;

        [UnityEngine.SerializeField]
        private UnityEngine.AddressableAssets.AssetReferenceSprite assetAddressIcon24;

        [UnityEngine.SerializeField]
        private UnityEngine.AddressableAssets.AssetReferenceSprite assetAddressIcon32;

        [UnityEngine.SerializeField]
        private UnityEngine.AddressableAssets.AssetReferenceSprite assetAddressIcon48;

        [UnityEngine.SerializeField]
        private UnityEngine.AddressableAssets.AssetReferenceSprite assetAddressIcon64;

        [UnityEngine.SerializeField, Tooltip("Interactable used by daily challenges to pick this character")]
        private InteractableData classSelectionInteractable;

        [UnityEngine.SerializeField]
        private QuestData trackableQuestData;

        [UnityEngine.SerializeField, Header("Default Data")]
        private GenericSerializedListData<StatusEffectEntryData> defaultStatusEffects = new ();

        [UnityEngine.SerializeField]
        private StatEntryListData statEntries = new();

        [UnityEngine.SerializeField]
        private System.Collections.Generic.List<AbilityData> starterAbilities = new ();

        [UnityEngine.SerializeField]
        private EquipmentListData activeEquipmentEntries = new();

        [UnityEngine.SerializeField]
        private EquipmentListData inactiveEquipmentEntries = new();

        [UnityEngine.SerializeField]
        private System.Collections.Generic.List<PlayerRecordCondition> playerRecordConditions = new();

        [UnityEngine.SerializeField]
        private bool isForceLocked;

        public string NameKey => className;

        public string DescriptionKey => description;

        public string UnlockDescriptionKey => unlockDescription;

        /// <summary>
        /// Builds a log label from the Unity object name, the raw name key and the inherited Guid,
        /// so an asset named Knight with key K_NAME gives CharacterClassData-Knight (K_NAME
        /// followed by its Guid).
        /// </summary>
        public string DebugName => $"CharacterClassData-{base.name} ({NameKey} {Guid})";

        public CharacterClassType ClassType => classType;

        public int ClassDifficultyRating => classDifficultyRating;

        public Color LightBarColor => lightBarColor;

        /// <summary>
        /// RuntimeKey is typed as object, so the as-cast yields null for a non-string key and the
        /// null-conditional covers an unassigned reference; both cases end as an empty string, so
        /// callers never get null from these seven getters.
        /// </summary>
        public string AssetAddressClassSelectIcon => assetAddressClassSelectIcon?.RuntimeKey as string ?? string.Empty;

        public string AssetAddressClassSelectTopBanner => assetAddressClassSelectTopBanner?.RuntimeKey as string ?? string.Empty;

        public string AssetAddressClassSelectBackground => assetAddressClassSelectBackground?.RuntimeKey as string ?? string.Empty;

        public string AssetAddressIcon24 => assetAddressIcon24?.RuntimeKey as string ?? string.Empty;

        public string AssetAddressIcon32 => assetAddressIcon32?.RuntimeKey as string ?? string.Empty;

        public string AssetAddressIcon48 => assetAddressIcon48?.RuntimeKey as string ?? string.Empty;

        public string AssetAddressIcon64 => assetAddressIcon64?.RuntimeKey as string ?? string.Empty;

        public InteractableData ClassSelectionInteractable => classSelectionInteractable;

        /// <summary>
        /// Exposes the entries of the serialized wrapper list rather than the wrapper itself.
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<StatusEffectEntryData> DefaultStatusEffects => defaultStatusEffects.Entries;

        public StatEntryListData StatEntries => statEntries;

        /// <summary>
        /// Returns the serialized list itself behind a read-only interface; no copy is made on each
        /// read.
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<AbilityData> StarterAbilities => starterAbilities;

        /// <summary>
        /// Active and inactive equipment are two independent serialized lists; this class does not
        /// relate or merge them.
        /// </summary>
        public EquipmentListData ActiveEquipmentEntries => activeEquipmentEntries;
        public EquipmentListData InactiveEquipmentEntries => inactiveEquipmentEntries;

        public System.Collections.Generic.IReadOnlyList<PlayerRecordCondition> PlayerRecordConditions => playerRecordConditions;

        public QuestData TrackableQuestData => trackableQuestData;

        public bool IsForceLocked => isForceLocked;

    }

}
