/*
 * Collects the ids of six particular status effects that gameplay code needs to find directly,
 * such as the stunned effect or the one that flattens draft and item rarity. Each id is a
 * serialized string marked to refer to a StatusEffectData asset and is exposed through a read-only
 * property. The class holds no other state and performs no lookup itself.
 */
using System;
using LansaLix.SharedDataLoader;
using UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    public sealed class KnownStatusEffectsData : BaseData
    {
        /// <summary>
        /// Only the id string is stored here; getting the StatusEffectData itself takes a lookup
        /// such as AssetLibrary.TryGetData, as PassiveUpgradeDraftData does with its own ids.
        /// </summary>
        [SerializeField]
        [ScriptableObjectToGuid("Stunned Status Effect Data", typeof(StatusEffectData))]
        [AssertNotNull]
        private string stunnedStatusEffectDataId;
        public string StunnedStatusEffectDataId => stunnedStatusEffectDataId;

        /// <summary>
        /// Kept as a separate field from the stunned effect above, so the stun progress and stunned
        /// states can point at different status effect assets.
        /// </summary>
        [SerializeField]
        [ScriptableObjectToGuid("Stun Progress Status Effect Data", typeof(StatusEffectData))]
        [AssertNotNull]
        private string stunProgressStatusEffectDataId;
        public string StunProgressStatusEffectDataId => stunProgressStatusEffectDataId;

        [SerializeField]
        [ScriptableObjectToGuid("Unit Was Spawned From Ability Status Effect Data", typeof(StatusEffectData))]
        [AssertNotNull]
        [Tooltip("Status effect to be added to units spawned from an ability")]
        private string unitWasSpawnedFromAbilityStatusEffectDataId;
        public string UnitWasSpawnedFromAbilityStatusEffectDataId => unitWasSpawnedFromAbilityStatusEffectDataId;

        [SerializeField]
        [ScriptableObjectToGuid("Cannot Drop Any Vestige Status Effect Data", typeof(StatusEffectData))]
        [AssertNotNull]
        [Tooltip("If the unit has this status effect, they cannot drop any of their equipped vestiges")]
        private string cannotDropAnyVestigeStatusEffectDataId;
        public string CannotDropAnyVestigeStatusEffectDataId => cannotDropAnyVestigeStatusEffectDataId;

        [SerializeField]
        [ScriptableObjectToGuid("Spawn Last Two Waves Together Status Effect Data", typeof(StatusEffectData))]
        [AssertNotNull]
        [Tooltip("If any unit in party has this status effect, the last two combat waves will spawn at the same time")]
        private string spawnLastTwoWavesTogetherStatusEffectDataId;
        public string SpawnLastTwoWavesTogetherStatusEffectDataId => spawnLastTwoWavesTogetherStatusEffectDataId;

        [SerializeField]
        [ScriptableObjectToGuid("Flatten Draft And Item Spawn Rarity Status Effect Data", typeof(StatusEffectData))]
        [AssertNotNull]
        [Tooltip("If the unit has this status effect, rarity in drafts and items spawns will be ignored")]
        private string flattenDraftAndItemSpawnRarityStatusEffectDataId;
        public string FlattenDraftAndItemSpawnRarityStatusEffectDataId => flattenDraftAndItemSpawnRarityStatusEffectDataId;

    }
}
