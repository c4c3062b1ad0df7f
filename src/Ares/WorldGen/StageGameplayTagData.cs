/*
 * Asset holding what is attached to one stage gameplay tag. It stores localizable name and
 * description keys and sprite addresses for the default, alternate and selected states. It also
 * holds legend visibility, alias tags, an interactable to spawn and an encounter challenge type.
 * Every member simply exposes a serialized field.
 */
using System.Collections.Generic;
using LansaLix.Ares;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace LansaLix.Ares.WorldGen
{
    /// <summary>
    /// Define UI presentation, and potential gameplay behaviors based upon having a particular gameplay tag on them
    /// </summary>
    [CreateAssetMenu(menuName = "Artemis/WorldEd/Stage Gameplay Tag Data")]
    public class StageGameplayTagData : BaseData
    {
        [SerializeField]
        [Localize]
        private string displayName = string.Empty;
        public string DisplayNameKey => displayName;
        
        [SerializeField]
        [Localize]
        private string description = string.Empty;
        public string DescriptionKey => description;

        [SerializeField]
        private AssetReferenceSprite iconDefault;
        /// <summary>
        /// Resolves to the Addressables runtime key when it is a string; an unassigned reference or
        /// a non-string key gives an empty string. The alternate and selected icon addresses work
        /// the same way.
        /// </summary>
        public string SpriteAddressDefault => iconDefault?.RuntimeKey as string ?? string.Empty;

        [SerializeField]
        private AssetReferenceSprite iconAlternate;
        public string SpriteAddressAlternate => iconAlternate?.RuntimeKey as string ?? string.Empty;

        [SerializeField]
        private AssetReferenceSprite iconSelected;
        public string SpriteAddressSelected => iconSelected?.RuntimeKey as string ?? string.Empty;

        /// <summary>
        /// Starts true, so new tags show in the legend unless it is switched off.
        /// </summary>
        [SerializeField]
        private bool showInLegend = true;
        public bool ShowInLegend => showInLegend;

        /// <summary>
        /// Extra gameplay tag identifiers, picked through the gameplay tag descriptor, listed as
        /// aliases of this tag.
        /// </summary>
        [SerializeField]
        [ConnectionDescriptorReference(ConnectionDescriptorType.GameplayTag)]
        private List<string> tagAliases = new List<string>();
        public List<string> TagAliases => tagAliases;
        
        [SerializeField]
        private InteractableData interactableToSpawn;
        public InteractableData InteractableToSpawn => interactableToSpawn;

        [SerializeField]
        private CombatEncounterChallengeType encounterChallengeType;
        public CombatEncounterChallengeType EncounterChallengeType => encounterChallengeType;
    }
}
