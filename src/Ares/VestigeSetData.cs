/*
 * Describes a vestige set asset: a required helper entry that supplies the display name key, one
 * bonus stat kept as a GUID string, an ordered list of bonus tiers, and an action tag.
 */
using System.Collections.Generic;
using FixedPointy;
using UnityEngine;
using UnityEngine.Serialization;
using LansaLix.Ares.SharedSOs;

namespace LansaLix.Ares
{
    public sealed class VestigeSetData : BaseData, INameable
    {
        [SerializeField][AssertNotNull] private HelperData helperData;
        [SerializeField][ScriptableObjectToGuidList("Set Bonus Stat", typeof(StatData))] private string setBonusStat;
        [SerializeField][FormerlySerializedAs("setBonusTiers")] private List<VestigeSetTier> setBonusTiers = new List<VestigeSetTier>();
		[SerializeField] private ActionTagData vestigeSetActionTag; // needed to for uniquifying sets. Graphics need a place to start looking for status effects.

		public string SetBonusStatGuid => setBonusStat;
        public IReadOnlyList<VestigeSetTier> SetTiers => setBonusTiers;
        public HelperData HelperData => helperData;
        public ActionTagData VestigeSetActionTag => vestigeSetActionTag;

        /// <summary>
        /// helperData must be assigned, because the name key is read straight through it.
        /// </summary>
        public string NameKey => helperData.NameKey;
    }
}
