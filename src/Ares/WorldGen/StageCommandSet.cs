/*
 * Configuration asset for stage command choices. It holds a default number of choices per chunk,
 * per-gameplay-tag instance caps and a list of tag choice groups. Each group carries the tags it
 * offers, a fixed-point chance for an extra choice, a visual tier and optional restrictions keyed
 * by choice index. Both lookup methods scan linearly and return the first match, so entry order
 * decides which entry wins when keys repeat.
 */
using System.Collections.Generic;
using FixedPointy;
using LansaLix.SharedDataLoader;
using UnityEngine;

namespace LansaLix.Ares.WorldGen
{
    /// <summary>
    /// Defines the default number of regular command choices per chunk, and the "max" allowed instances of a given data, based on any gameplay tags that might be present on a particular command choice
    /// </summary>
    [CreateAssetMenu(menuName = "Artemis/WorldEd/Stage Command Set")]
    public class StageCommandSet : BaseData
    {
        [SerializeField]
        private int numDefaultChoicesPerChunk = 2;
        public int NumDefaultChoicesPerChunk => numDefaultChoicesPerChunk;

        [System.Serializable]
        public class TagEntry
        {
            [SerializeField]
            [ConnectionDescriptorReference(ConnectionDescriptorType.GameplayTag)]
            private string gameplayTag = string.Empty;
            public string GameplayTag => gameplayTag;

            [SerializeField]
            private int maxInstances;
            public int MaxInstances => maxInstances;
        }

        [SerializeField]
        private List<TagEntry> tagEntries = new List<TagEntry>();
        public List<TagEntry> TagEntries => tagEntries;

        /// <summary>
        /// Scans the tag entries in order and returns the first match's cap; a tag with no entry
        /// yields 0, the same value as an explicit cap of zero.
        /// </summary>
        public int MaxCountForGameplayTag(string gameplayTag)
        {
            foreach (TagEntry entry in tagEntries)
            {
                if (entry.GameplayTag == gameplayTag)
                {
                    return entry.MaxInstances;
                }
            }

            return 0;
        }

        [System.Serializable]
        public class GameplayTagChoices
        {
            [SerializeField]
            [ConnectionDescriptorList(ConnectionDescriptorType.GameplayTag)]
            private List<string> gameplayTags = new List<string>();
            public List<string> GameplayTags => gameplayTags;

            /// <summary>
            /// Serialized as a FixWrapper that starts at zero; the property converts it to Fix on
            /// every read.
            /// </summary>
            [SerializeField]
            private FixWrapper chanceForExtraChoice = new FixWrapper(Fix.Zero);
            public Fix ChanceForExtraChoice => chanceForExtraChoice.ToFix();

            [SerializeField]
            private List<GameplayTagChoiceRestriction> tagChoiceRestrictions = new List<GameplayTagChoiceRestriction>();
            public List<GameplayTagChoiceRestriction> TagChoiceRestrictions => tagChoiceRestrictions;

            [SerializeField]
            private int visualTier;
            public int VisualTier => visualTier;

            /// <summary>
            /// There may be other GameplayTagChoicesRestrictions (for other choice indices) so use this method to gain the desired specific singular restriction
            /// </summary>
            public bool TryGetTagChoiceRestrictionForChoiceIndex(int choiceIndex, out GameplayTagChoiceRestriction result)
            {
                // Returns the first restriction whose ChoiceIndex matches; when none does, result
                // is null and the method returns false.
                foreach (GameplayTagChoiceRestriction tagChoice in tagChoiceRestrictions)
                {
                    if (tagChoice.ChoiceIndex == choiceIndex)
                    {
                        result = tagChoice;
                        return true;
                    }
                }

                result = null;
                return false;
            }

        }

        [System.Serializable]
        public class GameplayTagChoiceRestriction
        {
            [SerializeField]
            private int choiceIndex;
            /// <summary>
            /// TryGetTagChoiceRestrictionForChoiceIndex matches on this value.
            /// </summary>
            public int ChoiceIndex => choiceIndex;

            [SerializeField]
            [ConnectionDescriptorList(ConnectionDescriptorType.GameplayTag)]
            private List<string> gameplayTags = new List<string>();
            public List<string> GameplayTags => gameplayTags;
        }

        [SerializeField]
        private List<GameplayTagChoices> tagChoices = new List<GameplayTagChoices>();
        public List<GameplayTagChoices> TagChoices => tagChoices;
    }
}
