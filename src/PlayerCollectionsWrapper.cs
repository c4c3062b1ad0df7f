/*
 * Holds a player's collection as three lists of wrappers that pair static item data with mutable
 * per-player flags such as locked and mastered. AbilityWrapper builds a tree: each ability wraps
 * its ascensions recursively and keeps its main upgrades as augment wrappers sorted by rarity and
 * then by name. CopyTo gives another instance fresh lists that point at the same wrapper objects.
 */
using System.Collections.Generic;
using LansaLix.Ares;
using LansaLix.Ares.SharedSOs;
using UnityEngine;

namespace LansaLix
{
    public sealed class PlayerCollectionsWrapper
    {
        public List<VestigeWrapper> vestigeWrappers = new List<VestigeWrapper>();
        public List<AbilityWrapper> abilityWrappers = new List<AbilityWrapper>();
        public List<ConsumableWrapper> consumableWrappers = new List<ConsumableWrapper>();

        public void CopyTo(PlayerCollectionsWrapper other)
        {
            // The list copies are shallow: changing isLocked on a wrapper shows through both
            // instances, while adding or removing entries affects only the list it is done on.
            other.vestigeWrappers = new List<VestigeWrapper>(vestigeWrappers);
            other.abilityWrappers = new List<AbilityWrapper>(abilityWrappers);
            other.consumableWrappers = new List<ConsumableWrapper>(consumableWrappers);
        }

        public sealed class VestigeWrapper
        {
            public readonly EquipmentData equipmentData;
            public bool isLocked;
            public bool isMastered;

            public VestigeWrapper(EquipmentData setEquipmentData)
            {
                equipmentData = setEquipmentData;
            }
        }


        public sealed class AugmentWrapper
        {
            public readonly AbilityUpgradeData abilityUpgradeData;
            public bool isLocked;

            public AugmentWrapper(AbilityUpgradeData setAbilityUpgradeData)
            {
                abilityUpgradeData = setAbilityUpgradeData;
            }
        }

        public sealed class AbilityWrapper
        {
            public readonly AbilityData abilityData;
            public bool isLocked;

            public readonly List<AbilityWrapper> ascenionAbilityWrappers = new List<AbilityWrapper>();
            public readonly List<AugmentWrapper> augmentWrappers = new List<AugmentWrapper>();

            public AbilityWrapper(AbilityData setAbilityData, LocalizationSystem.State.IReadonly localizationRo)
            {
                abilityData = setAbilityData;

                // Each ascension gets its own full wrapper, including its own sorted augments, so
                // construction recurses through the whole ascension chain.
                foreach (AbilityData ascension in abilityData.Ascensions)
                {
                    ascenionAbilityWrappers.Add(new AbilityWrapper(ascension, localizationRo));
                }

                // for-each iteration order: Seems to be deterministic, depending on insertion order.
                // Unfortunately this list being part of an ordered data asset is meh, so sort it here:
                // Need to use a IReadonly localization thing here, which does not need a ECS Entity to base off, for beeing off-thread
                // So use the default locale only ("en-US"), since we just need to compare indepentently from language: The name does not matter.
                foreach (AbilityUpgradeData augment in abilityData.MainUpgrades)
                {
                    augmentWrappers.Add(new AugmentWrapper(augment));
                }
                // Lower rarity values come first, by the enum's underlying order; ties are broken
                // by name ignoring case. List.Sort is not stable, so two augments with equal
                // rarity and equal name can land in either order.
                augmentWrappers.Sort((a, b) =>
                {
                    RarityType aRarity = a.abilityUpgradeData.Rarity;
                    RarityType bRarity = b.abilityUpgradeData.Rarity;
                    if (aRarity != bRarity)
                    {
                        return aRarity.CompareTo(bRarity);
                    }

                    const string tag = "en-US";
                    string aName = localizationRo.Localize(a.abilityUpgradeData.NameKey, null, null, true, tag);
                    string bName = localizationRo.Localize(b.abilityUpgradeData.NameKey, null, null, true, tag);
                    return string.Compare(aName, bName, System.StringComparison.InvariantCultureIgnoreCase);
                });
            }
        }

        public sealed class ConsumableWrapper
        {
            public readonly EquipmentData consumableData;
            public bool isLocked;
            /// <summary>
            /// Set once at construction and tags which kind of consumable this equipment data
            /// stands for.
            /// </summary>
            public readonly ConsumableType consumableType;

            public ConsumableWrapper(EquipmentData setConsumableData, ConsumableType setConsumableType)
            {
                consumableData = setConsumableData;
                consumableType = setConsumableType;
            }

            public enum ConsumableType
            {
                Potion,
                Fish,
                Key
            }
        }
    }
}
