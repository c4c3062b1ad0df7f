namespace LansaLix.Ares
{
    /// <summary>
    /// Which pool set an effect is kept in: Common effects live for the app, the others are
    /// loaded for the world (Damage and Cosmetics share the Temporary pools).
    /// </summary>
    public enum FxAssetCategory
    {
        Common,
        Temporary,
        Damage,
        Cosmetics,
        UnitAbilities,
        UnitStatusEffect,
        StatResourceChange,
    }

    /// <summary>
    /// The named effects of the effects system's data, each with an asset per category.
    /// </summary>
    public enum FxAssetTag
    {
        PlayerAbilityTargeting,
        EnemyAbilityTargeting,
        PlayerMoveIndicator,
        PlayerVoting,
        ProjectileMiss,
        EnvironmentMoat,
        PortalOutro,
        PlayerOutro,
    }

    /// <summary>
    /// Who releases a spawned effect: its owner (ManualRelease), the effects system once it has
    /// stopped playing (AutoRelease), or the effects system once its bound entity is gone
    /// (InvalidEntityRelease).
    /// </summary>
    public enum FxDespawnMode
    {
        ManualRelease,
        AutoRelease,
        InvalidEntityRelease,
    }

    /// <summary>
    /// The visual states of a world entity; authored by name, so the names must not change.
    /// </summary>
    public enum FxState
    {
        Invalid,
        Intro,
        Outro,
        Died,
        Activated,
        Opened,
        CinematicIntro,
    }

    [System.Flags]
    public enum FxStateOption
    {
        None = 0,
        /// <summary>
        /// The state stays on until deactivated, instead of ending with its playback.
        /// </summary>
        PersistentActivation = 1,
        /// <summary>
        /// Turns the entity's other states off.
        /// </summary>
        ExclusiveActivation = 2,
    }

    /// <summary>
    /// Attachment points on an entity's visuals; Self is the entity's root.
    /// </summary>
    public enum FxConstraintLocationOption
    {
        None,
        Self,
        Body,
        LeftHand,
    }

    public enum FxCinematicType
    {
        Villain,
        LevelStart,
        LocalPlayer,
        NPC,
    }

    public enum FxCinematicPlayerManagement
    {
        None,
    }
}
