/*
 * Event types for effects and play feedback, in two groups: one derives from
 * EventWorldStateChange, taking a world state change type and the event's own type as arguments;
 * the other derives from Event directly, mostly with no payload and some carrying a unit handle, a
 * string or settings. Each type is built through its static Create, whose object initializer is
 * where the private setters are written, so nothing outside the class changes a raised event's
 * payload. EventHandlers finds a handler by the event's exact runtime type, so a system must
 * subscribe to each of these sealed classes itself.
 */
using LansaLix.Ares;

namespace LansaLix.EcsEventSystem
{
    /// <summary>
    /// The class names itself as the base's second type argument. A handler registered for the base
    /// type is not called for this event, because HandleEvent looks up ev.GetType() exactly.
    /// </summary>
    public sealed class EventOnUnitAdded : EventWorldStateChange<WorldStateChangeUnitAdded, EventOnUnitAdded>
    {
    }

    public sealed class EventOnUnitPlayedAbility : EventWorldStateChange<WorldStateChangeUnitPlayAbility, EventOnUnitPlayedAbility>
    {
    }

    public sealed class EventOnAbilityUnlocked : EventWorldStateChange<WorldStateChangeAbilityUnlocked, EventOnAbilityUnlocked>
    {
    }

    public sealed class EventOnAbilityAscended : EventWorldStateChange<WorldStateChangeAbilityAscended, EventOnAbilityAscended>
    {
    }

    public sealed class EventOnAbilityUpgraded : EventWorldStateChange<WorldStateChangeAbilityUpgraded, EventOnAbilityUpgraded>
    {
    }

    public sealed class EventOnUnitStatusEffectStacksRemoved : EventWorldStateChange<WorldStateChangeUnitStatusEffectStacksRemoved, EventOnUnitStatusEffectStacksRemoved>
    {
    }

    public sealed class EventOnUnitTeleported : EventWorldStateChange<WorldStateChangeTeleportUnit, EventOnUnitTeleported>
    {
    }

    public sealed class EventOnActionPlayVfx : EventWorldStateChange<WorldStateChangeActionPlayVfx, EventOnActionPlayVfx>
    {
    }

    public sealed class EventSpecialRewardGranted : EventWorldStateChange<WorldStateChangeSpecialRewardGranted, EventSpecialRewardGranted>
    {
    }

    /// <summary>
    /// The local player asked to use an ability.
    /// </summary>
    public sealed class EventAbilityActivate : Event
    {
        /// <summary>
        /// Each call returns a new instance. If the same instance were raised twice, a system would
        /// handle it only once: HandleEvents marks that instance handled at its first place in the
        /// DB and skips it at the second.
        /// </summary>
        public static EventAbilityActivate Create() => new EventAbilityActivate();
    }

    /// <summary>
    /// A unit's ability animation reached its impact.
    /// </summary>
    public sealed class EventAbilityAnimationOnImpact : Event
    {
        public EntityHandle UnitEntityHandle { get; private set; }

        /// <summary>
        /// The handle is stored as given, and CreateCopy keeps it, since MemberwiseClone copies
        /// every field one to one.
        /// </summary>
        public static EventAbilityAnimationOnImpact Create(EntityHandle unitEntityHandle) => new EventAbilityAnimationOnImpact { UnitEntityHandle = unitEntityHandle };
    }

    public sealed class EventOnUnitEnterCombat : Event
    {
        public static EventOnUnitEnterCombat Create() => new EventOnUnitEnterCombat();
    }

    public sealed class EventOnUnitExitCombat : Event
    {
        public static EventOnUnitExitCombat Create() => new EventOnUnitExitCombat();
    }

    /// <summary>
    /// A part of the world was let go of, its scene objects with it.
    /// </summary>
    public sealed class EventOnChunkPruned : Event
    {
        public static EventOnChunkPruned Create() => new EventOnChunkPruned();
    }

    public sealed class EventOnResumeTurnSucceeded : Event
    {
        public static EventOnResumeTurnSucceeded Create() => new EventOnResumeTurnSucceeded();
    }

    public sealed class EventOnAccessibilitySettingsChanged : Event
    {
        public AccessibilitySettings AccessibilitySettings { get; private set; }

        public static EventOnAccessibilitySettingsChanged Create(AccessibilitySettings accessibilitySettings) => new EventOnAccessibilitySettingsChanged { AccessibilitySettings = accessibilitySettings };
    }

    /// <summary>
    /// A cosmetic's playback on a unit ended or was cut short.
    /// </summary>
    public sealed class EventOnCosmeticCancel : Event
    {
        public EntityHandle UnitEntityHandle { get; private set; }
        public string CosmeticDataGuid { get; private set; }

        public static EventOnCosmeticCancel Create(EntityHandle unitEntityHandle, string cosmeticDataGuid) => new EventOnCosmeticCancel { UnitEntityHandle = unitEntityHandle, CosmeticDataGuid = cosmeticDataGuid };
    }
}
