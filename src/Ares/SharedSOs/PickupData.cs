/*
 * Defines a pickup: localization keys, collision, an addressable asset GUID, an ability run on
 * click with a will cost, an optional status effect needed to activate, an interaction-distance
 * override, raycast priority and a per-turn visual schedule. Every member reads an inspector-set
 * field; only the asset reference and the fixed-point wrapper are converted on the way out.
 */
using System;
using System.Collections.Generic;
using FixedPointy;
using LansaLix.Ares;
using LansaLix.SharedDataLoader;
using UnityEngine.AddressableAssets;
using Tooltip = UnityEngine.TooltipAttribute;
using Space = UnityEngine.SpaceAttribute;
using DisplayIf = DisplayIfTrueAttribute;
using Min = UnityEngine.Min;
using Range = UnityEngine.RangeAttribute;
using Header = UnityEngine.HeaderAttribute;

namespace LansaLix.Ares.SharedSOs
{
    public sealed class PickupData : BaseData, INameable, IDescribeable, IAssetAddress, ICollidable
    {
        /// <summary>
        /// Values 0 to 3 are lifecycle states and 50 to 53 are size steps, so the two groups sit in
        /// separate numeric ranges and a new value should not land inside the other group's range.
        /// </summary>
        public enum VisualState
        {
            None = 0,
            Outro = 1,
            Dying = 2,
            Spawn = 3,
            Small = 50,
            Medium = 51,
            Large = 52,
            ExtraLarge = 53
        }
        
        public string NameKey => pickupName;
        public string DescriptionKey => description;
        public string DebugName => $"PickupData-{name} ({NameKey} {Guid})";
        public bool ShowTooltips => showPickupTooltips;
        public bool IsPrimaryPickupOrb => isPrimaryPickupOrb;
        
        /// <summary>
        /// A missing reference yields an empty string rather than null.
        /// </summary>
        public string AssetAddress => assetAddress?.AssetGUID ?? string.Empty;
        public CollisionData GetCollisionData()
        {
            return collisionData;
        }

        public AbilityData AbilityTriggeredOnClick => abilityTriggeredOnClick;
        public int CostInWillToInteract => costInWillToInteract;

        /// <summary>
        /// True exactly when a status effect is assigned; value is set either way, so it is null
        /// when the result is false.
        /// </summary>
        public bool TryGetStatusEffectRequiredToActivate(out StatusEffectData value)
        {
            var hasValue = statusEffectRequiredToActivate != null;

            value = statusEffectRequiredToActivate;

            return hasValue;
        }
        
        public int TurnCountUntilRemoved => turnCountUntilRemoved;
        public List<VisualState> StatesPerTurn => statesPerTurn;
        
        public bool HasInteractionDistanceOverride => hasInteractionDistanceOverride;
        /// <summary>
        /// Converted from the serialized wrapper on every read; this getter does not consult
        /// hasInteractionDistanceOverride, so HasInteractionDistanceOverride has to be checked
        /// separately.
        /// </summary>
        public Fix InteractionDistanceOverride => interactionDistanceOverride.ToFix();
        public PickupPriority PickupPriority => pickupPriority;

        [Space]
        [SerializeField, Localize(isSharedData: false)] private string pickupName = string.Empty;
        [SerializeField, Localize(isSharedData: false), Description] private string description = string.Empty;
        [SerializeField] private CollisionData collisionData = new CollisionData(CollisionType.Pickup, CollisionShape.Circle, 0.5f, 1f);
        [SerializeField] private bool showPickupTooltips = true;
        [SerializeField] private bool isPrimaryPickupOrb;
        [SerializeField] private AssetReference assetAddress;

        [SerializeField] private AbilityData abilityTriggeredOnClick;
        [SerializeField] private FixWrapper interactionDistanceOverride = new FixWrapper(0f);
        [SerializeField] private int costInWillToInteract;
        [SerializeField] private StatusEffectData statusEffectRequiredToActivate;
        [SerializeField] private bool hasInteractionDistanceOverride;

        [Tooltip("Pickup priority when raycasted")]
        [SerializeField] private PickupPriority pickupPriority = PickupPriority.Low;

        [Space]
        [SerializeField] private int turnCountUntilRemoved;

        /// <summary>
        /// StatesPerTurn hands out this list itself, not a copy, so changes made through it alter
        /// the asset's data.
        /// </summary>
        [SerializeField] private List<VisualState> statesPerTurn = new List<VisualState>();
    }
}
