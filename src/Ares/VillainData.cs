using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using LansaLix.Ares.WorldGen;

namespace LansaLix.Ares
{
	/// <summary>
	/// Ties a villain unit to its stage, encounter and the interactables used before and after the
	/// fight.
	/// </summary>
	public sealed class VillainData : BaseData, INameable, IDescribeable, IAssetAddressIcon
    {
		[SerializeField][AssertNotNull] private Stage stage;
		[SerializeField][AssertNotNull] private CombatEncounter combatEncounter;
		[SerializeField] [AssertNotNull] private InteractableData voteInteractable;
		[SerializeField][AssertNotNull] private InteractableData advanceToVillainInteractable;
		[SerializeField][AssertNotNull] private UnitData villainUnit;
		[SerializeField] [Localize] private string displayName = string.Empty;
		[SerializeField] [Description, Localize] private string description = string.Empty;
		[SerializeField] private AssetReferenceSprite assetAddressHudIcon;
		[SerializeField] private AssetReferenceSprite assetAddressBanner;

		public string NameKey => displayName;
		public string DescriptionKey => description;
        public Stage Stage => stage; // Used to activate the zone with IsVillain = true
        public CombatEncounter CombatEncounter => combatEncounter; // Used to a spawn the villain unit, if necessary
		public InteractableData VoteInteractable => voteInteractable;   // Interactable placed after the boss fight for players to vote for the next zone
		public InteractableData AdvanceToVillainInteractable => advanceToVillainInteractable;   // Interactable for the villain zone itself to kick off the boss combat
		public UnitData VillainUnit => villainUnit;   // Used to determine which combat encounter to use (villain or filler), as well as graphics information
        /// <summary>
        /// Gives an empty string when no sprite is assigned or when the runtime key is not a
        /// string.
        /// </summary>
        public string AssetAddressIcon => (assetAddressHudIcon as AssetReference)?.RuntimeKey as string ?? String.Empty;
        public string AssetAddressBanner => (assetAddressBanner as AssetReference)?.RuntimeKey as string ?? String.Empty;
    }
}
