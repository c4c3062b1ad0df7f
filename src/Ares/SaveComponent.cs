using System;

namespace LansaLix.Ares
{
    /// <summary>
    /// The parts of a player's save that are saved separately, each when its hash changes.
    /// </summary>
    [Flags]
    public enum SaveComponent
    {
        Inventory = 1 << 0,
        Stats_Character = 1 << 1,
        Stats_Player = 1 << 2,
        BoostedXp_Player = 1 << 3,
        CosmeticVault_Player = 1 << 4,
        FirstTimeLoot = 1 << 5,
        PlayerRecord_Character = 1 << 6,
        PlayerRecord_Player = 1 << 7,
        Quests_Character = 1 << 8,
        Class = 1 << 9,
        Season = 1 << 10,
        Friendship = 1 << 11,
        PlayerReset = 1 << 12,
    }

    public static class SaveComponentHelper
    {
        public const SaveComponent saveComponentsNone = 0;
        public const SaveComponent saveComponentsAll = (SaveComponent)((1 << 13) - 1);
    }
}
