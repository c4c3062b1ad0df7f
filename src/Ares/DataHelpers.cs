using System;
using System.Collections.Generic;

namespace LansaLix.Ares
{
    /// <summary>
    /// Sets a data field from an editor tool or a test.
    /// </summary>
    public static class EditorOnlySetter
    {
        public static void Set<T>(ref T field, T value)
        {
            field = value;
        }
    }

    /// <summary>
    /// Makes new asset guids: 8 letters and digits, the form of the shipped data's guids.
    /// </summary>
    public sealed class GuidProvider
    {
        private const string Characters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        public static readonly GuidProvider Asset = new GuidProvider();

        public string CreateGuid(bool _)
        {
            var chars = new char[8];
            for (int i = 0; i < chars.Length; i++)
                chars[i] = Characters[System.Security.Cryptography.RandomNumberGenerator.GetInt32(Characters.Length)];
            return new string(chars);
        }
    }

    // An equipment type and the cosmetic slot that holds it share a name.
    public static class EquipmentTypeHelper
    {
        public static CosmeticSlotType GetCosmeticSlotType(EquipmentType equipmentType)
        {
            return Enum.TryParse(equipmentType.ToString(), out CosmeticSlotType slot) ? slot : CosmeticSlotType.None;
        }
    }

    public static class CosmeticSlotTypeHelper
    {
        public static EquipmentType GetEquipmentType(CosmeticSlotType slot)
        {
            return Enum.TryParse(slot.ToString(), out EquipmentType equipmentType) ? equipmentType : default;
        }

        public static bool HasEquipmentType(CosmeticSlotType slot)
        {
            return Enum.IsDefined(typeof(EquipmentType), slot.ToString());
        }

        /// <summary>
        /// Cosmetics worn as equipment are chosen per character class; the others (emotes) are
        /// shared by every class.
        /// </summary>
        public static bool IsSavedPerClass(this CosmeticSlotType slot)
        {
            return HasEquipmentType(slot);
        }

        private static readonly CosmeticSlotType[] EmoteSlots = { CosmeticSlotType.Emote, CosmeticSlotType.EmoteVictory, CosmeticSlotType.EmoteDefeat, CosmeticSlotType.EmoteEndTurn };

        public static IReadOnlyList<CosmeticSlotType> GetEmoteSlots()
        {
            return EmoteSlots;
        }

        public static bool IsEmoteSlot(this CosmeticSlotType slot)
        {
            return Array.IndexOf(EmoteSlots, slot) >= 0;
        }

        /// <summary>
        /// The slots that always hold a cosmetic: the victory, defeat and end-turn emotes, which
        /// fall back to the global defaults.
        /// </summary>
        public static bool DoesRequireDefaultAttached(CosmeticSlotType slot)
        {
            return slot == CosmeticSlotType.EmoteVictory || slot == CosmeticSlotType.EmoteDefeat || slot == CosmeticSlotType.EmoteEndTurn;
        }

        /// <summary>
        /// An emote can sit in several places of the emote wheel; every other slot holds one
        /// cosmetic.
        /// </summary>
        public static bool IsSingleAttachableSlot(CosmeticSlotType slot)
        {
            return slot != CosmeticSlotType.Emote;
        }
    }

    public static class CharacterClassTypeHelper
    {
        /// <summary>
        /// Every playable class, in the order of the enum.
        /// </summary>
        public static readonly List<CharacterClassType> AllCharacterClasses = new List<CharacterClassType>
        {
            CharacterClassType.C01, CharacterClassType.C02, CharacterClassType.C03, CharacterClassType.C04, CharacterClassType.C05,
            CharacterClassType.C06_StarterClass, CharacterClassType.C07, CharacterClassType.C08, CharacterClassType.C09,
        };

        /// <summary>
        /// One bit per class, for masks of classes.
        /// </summary>
        public static ushort ToFlag(CharacterClassType characterClassType)
        {
            return (ushort)(1 << (int)characterClassType);
        }
    }
}
