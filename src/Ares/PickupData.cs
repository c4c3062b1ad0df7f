/*
 * Stores serialized settings for a pickup and exposes them through read-only properties: name and
 * description keys, collision data, an addressable asset GUID, an ability reference, a will cost,
 * an optional required status effect, an optional interaction-distance override, a removal turn
 * count with per-turn visual states, and a raycast priority. No member writes to these fields, so
 * every value comes from the serialized asset.
 */
using System.Collections.Generic;
using UnityEngine;
using FixedPointy;
using UnityEngine.AddressableAssets;
using UnityEngine.Serialization;

namespace LansaLix.Ares
{
    public sealed class PickupData : BaseData, INameable, IDescribeable, IAssetAddress, ICollidable
    {
        public string NameKey => pickupName;
        public string DescriptionKey => description;
        public string DebugName => "PickupData-" + name + " (" + NameKey + " " + Guid + ")";
        public bool ShowTooltips => showPickupTooltips;
        public bool IsPrimaryPickupOrb => isPrimaryPickupOrb;

        [Space]
        [SerializeField]
        [Localize]
        private string pickupName = string.Empty;

        [Description]
        [Localize]
        [SerializeField]
        private string description = string.Empty;

        [SerializeField]
        private CollisionData collisionData = new CollisionData(
            CollisionType.PlayerMovement,
            CollisionShape.Circle,
            0.5f,
            1.0f);
        public CollisionData GetCollisionData()
        {
            return collisionData;
        }

        [SerializeField]
        private bool showPickupTooltips = true;

        [SerializeField]
        private bool isPrimaryPickupOrb;

        [SerializeField]
        private UnityEngine.AddressableAssets.AssetReference assetAddress;
        /// <summary>
        /// Yields the referenced asset's GUID, or an empty string when no reference is assigned or
        /// its GUID is null.
        /// </summary>
        public string AssetAddress => assetAddress?.AssetGUID ?? string.Empty;

        [SerializeField]
        private AbilityData abilityTriggeredOnClick;

        public AbilityData AbilityTriggeredOnClick => abilityTriggeredOnClick;

        [SerializeField]
        private int costInWillToInteract;

        public int CostInWillToInteract => costInWillToInteract;

        [SerializeField]
        private StatusEffectData statusEffectRequiredToActivate;
        /// <summary>
        /// Returns false and sets value to null when no status effect is assigned; otherwise
        /// outputs the assigned effect and returns true.
        /// </summary>
        public bool TryGetStatusEffectRequiredToActivate(out StatusEffectData value)
        {
            bool result = statusEffectRequiredToActivate != null;
            value = statusEffectRequiredToActivate;
            return result;
        }


        /// <summary>
        /// Kept as a FixWrapper for serialization and converted to Fix on every read of
        /// InteractionDistanceOverride. That property returns this value whether or not
        /// hasInteractionDistanceOverride is set, so only the flag tells a real override from the 0
        /// default.
        /// </summary>
        [SerializeField]
        private FixWrapper interactionDistanceOverride = new FixWrapper(0.0f);

        [SerializeField]
        private bool hasInteractionDistanceOverride;

        [Space]
        [SerializeField]
        private int turnCountUntilRemoved;

        [Tooltip("Pickup priority when raycasted")]
        [SerializeField]
        private PickupPriority pickupPriority = PickupPriority.Low;

        public enum VisualState : int
        {
            None = 0,

            Outro = 1,
            Dying = 2,
            Spawn = 3,

            Small = 50,
            Medium = 51,
            Large = 52,
            ExtraLarge = 53,
        }
        /// <summary>
        /// StatesPerTurn returns this list itself rather than a copy, so a change made by any
        /// caller is seen by every reader of this object.
        /// </summary>
        [SerializeField]
        private List<VisualState> statesPerTurn = new List<VisualState>();

        public int TurnCountUntilRemoved => turnCountUntilRemoved;
        public List<VisualState> StatesPerTurn => statesPerTurn;
        public bool HasInteractionDistanceOverride => hasInteractionDistanceOverride;
        public Fix InteractionDistanceOverride => interactionDistanceOverride.ToFix();
        public PickupPriority PickupPriority => pickupPriority;
    }
}
