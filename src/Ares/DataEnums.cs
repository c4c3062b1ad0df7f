/*
 * Enums for game data. Most start with a None-style member at 0, so an unset field reads as that
 * member. Some give two names to one value: CharacterClassType's None and A00_None are both 0, and
 * CollisionShape's kCircle and Circle are both 1. Team is a flags enum, and the enums at the end
 * that declare no members are types whose only value is an unnamed 0.
 */
namespace LansaLix.Ares
{
    /// <summary>
    /// A00_None is the first value: the logbook's rarity filter offers every value in order and
    /// selects the first as "All".
    /// </summary>
    public enum RarityType
    {
        /// <summary>
        /// Values count up from 0: A00_None 0, Common 1, Legendary 2, None 3, COMMON 4, Invalid 5.
        /// So None and A00_None are different values, and so are Common and COMMON, which
        /// Enum.TryParse tells apart because it is case-sensitive by default.
        /// </summary>
        A00_None,
        Common,
        Legendary,
        None,
        COMMON,
        Invalid,
    }

    public enum CharacterClassType
    {
        A00_None = 0,
        None = A00_None,
        /// <summary>
        /// C01 to C09 take the values 1 to 9, so CharacterClassTypeHelper.ToFlag gives C01 1
        /// &lt;&lt; 1 = 2 and C09 1 &lt;&lt; 9 = 512, both within a ushort.
        /// </summary>
        C01,
        C02,
        C03,
        C04,
        C05,
        C06_StarterClass,
        C07,
        C08,
        C09,
    }

    /// <summary>
    /// Byte-backed, so every value must stay within 0 to 255; the four shown are 0 to 3.
    /// </summary>
    public enum CurrencyType : byte
    {
        None = 0,
        Gold,
        Trinket,
        BonusXpScrip,
    }

    public enum ResourceType
    {
        NONE = 0,
    }

    public enum EquipmentType
    {
        /// <summary>
        /// There is no None member, so default(EquipmentType) is Weapon, which is what a lookup
        /// falls back to when it returns default.
        /// </summary>
        Weapon,
        HAIR,
    }

    public enum AbilityAnimationType
    {
        None = 0,
        MeleeAttack,
        Custom,
    }

    public enum CollisionType
    {
        Circle,
        kBody,
        PlayerMovement,
        IsEnvironment,
        Aggregate,
        Solid,
    }

    public enum CollisionShape
    {
        None = 0,
        Circle,
        /// <summary>
        /// An alias, so kCircle and Circle are the same value, 1.
        /// </summary>
        kCircle = Circle,
        Box,
        Cuboid,
    }

    /// <summary>
    /// Flags: callers test teams with HasFlag and ask for several at once (Friendly | Enemy); a
    /// player is friendly.
    /// </summary>
    [System.Flags]
    public enum Team
    {
        None = 0,
        Friendly = 1,
        Enemy = 2,
        /// <summary>
        /// Player is 5, bits 1 and 4, so Player.HasFlag(Friendly) is true, while Friendly | Enemy
        /// is 3 and includes neither player bit.
        /// </summary>
        Player = Friendly | 4,
    }

    public enum TeamAlignment
    {
        None = 0,
        Friendly,
    }

    public enum ProcType
    {
        NONE = 0,
        DuringCombatStart,
        StartOfTurn,
        FinalStartOfTurn,
        EndOfTurn,
        UnitWasSpawned,
    }

    public enum CosmeticSlotType
    {
        /// <summary>
        /// The helpers match these members by name: EmoteSlots lists the four emote members, and
        /// the equipment mapping compares member names with EquipmentType's as text, so renaming a
        /// member changes those lookups.
        /// </summary>
        None = 0,
        Emote,
        EmoteVictory,
        EmoteDefeat,
        EmoteEndTurn,
    }

    public enum GenericEntitySize
    {
        Small,
        Medium,
        Large,
        ExtraLarge,
        ExtraExtraLarge,
    }

    public enum VisualizeInUILocation
    {
        /// <summary>
        /// 0 is DO_NOT_SHOW, so an unset value hides the entry.
        /// </summary>
        DO_NOT_SHOW = 0,
        PlayerUnit,
    }

    public enum QuestType
    {
        RunOnly,
        Task,
        Daily,
        Season_Achievement,
    }

    public enum QuestSetCategory
    {
        None = 0,
        Daily,
    }

    public enum SuperlativeType
    {
        None = 0,
        Highest,
    }

    public enum StageType
    {
        Level,
    }

    public enum RunType
    {
        None = 0,
        Ranked,
    }

    public enum PickupPriority
    {
        Low,
    }

    public enum CurrencyMultiplier
    {
        Default,
    }

    public enum StageMutatorEnemyScalingModelFilter
    {
        Everything,
    }

    public enum CombatEncounterChallengeType
    {
        None = 0,
    }

    public enum CombatEncounterEnemyScalingModel
    {
        GeneralEnemy,
        Support,
        Boss,
    }

    public enum ConnectionDescriptorType
    {
        GameplayTag,
        VisualTag,
    }

    public enum AIBehaviorType
    {
        Default,
    }

    public enum QuestFmvType
    {
        None = 0,
    }

    public enum PlayerRecordVariableContext
    {
        DefaultSave,
    }

    public enum PlayerRecordVariableLifetime
    {
        Indefinite,
    }

    public enum PlayerRecordVariableScope
    {
        Character,
        Player,
    }

    public enum AbilityDraftFilterType { }
    public enum ActionDataSelectionType { }
    public enum BiomeType { }
    public enum CharacterFaceDecalType { }
    public enum DecorationTag { }
    public enum EmoteType { }
    public enum FilteredPlayerRecordUpdateReason { }
    public enum GrammaticalGender { }
    /// <summary>
    /// Equals is 0, so an unset comparison method reads as Equals.
    /// </summary>
    public enum PlayerRecordQueryComparisonMethod { Equals, NotEquals, GreaterThan, LessThan }
    public enum QuestAbilityType { }
    public enum QuestNotificationLevel { }
    public enum QuestSubObjectiveProgressLifetime { }
    public enum QueriedPlayerRecordQueryType { }
    public enum StatAdjustmentMode { }
    public enum StatusEffectProcPauseType { }
    public enum SuperlativeTimeWindowType { }
    public enum TargetFilterMode { }
    public enum TutorialStateDialogSide { }
    public enum TutorialStateName { }
    public enum TutorialStateTransitionTrigger { }
    public enum UniqueInteractionType { }
    public enum VestigeModificationType { }
}
