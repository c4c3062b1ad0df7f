/*
 * Gathers client-side tuning values: camera and player rotation speeds, time limits for waiting on
 * animations, the server and entity controllers, pauses between player and enemy turn steps,
 * remote-player smoothing, chatter timing, proximity distances and button-hold thresholds, plus
 * two dialogue events. Most values are serialized as FixWrapper, seeded from float defaults, and
 * each getter converts with ToFix so callers receive FixedPointy Fix values. The two
 * additional-wait fields are stored directly as Fix and returned unchanged. It is a
 * ScriptableObject made from the asset menu and does not derive from BaseData.
 */
using UnityEngine;
using FixedPointy;

using UnityEngine.AddressableAssets;
using LansaLix.Ares.SharedSOs;

namespace LansaLix.Ares {

    /// <summary>
    /// CreateAssetMenu lets designers create instances from the Unity Assets menu under the given
    /// menu path with the given default file name.
    /// </summary>
    [UnityEngine.CreateAssetMenu(fileName = "ClientOnlyPropertiesData", menuName = "Artemis/ClientOnlyPropertiesData")]
    public sealed class ClientOnlyPropertiesData : UnityEngine.ScriptableObject {

        /// <summary>
        /// Initial values such as new(100f) apply only when an asset is created or reset; values
        /// saved in an existing asset take their place.
        /// </summary>
        [UnityEngine.SerializeField]
        private FixWrapper cameraRotationSpeed = new(100f);

        [UnityEngine.SerializeField]
        private FixWrapper aiTargetingGridSpacingInUnits = new(0.25f);

        [UnityEngine.SerializeField]
        private FixWrapper maxAnimationWaitBeforeCancelDuration = new(5f);

        /// <summary>
        /// Unlike its neighbours this is a raw Fix defaulting to Fix.One, one second by the
        /// tooltip, and its getter returns it with no ToFix call.
        /// </summary>
        [UnityEngine.SerializeField, Tooltip("After the expected animation duration, plus this number of seconds is reached, an error is logged.")]
        private Fix spawnAnimationAdditionalWaitBeforeCancelDuration = Fix.One;

        /// <summary>
        /// The extra time is added after the full expected duration, so a 0.5 s transition in, a 2
        /// s animation and a 0.5 s transition out with this default of one second log the error
        /// after 4 seconds.
        /// </summary>
        [UnityEngine.SerializeField, Tooltip("After the expected animation duration (transition in + anim + transition out), plus this number of seconds is reached, an error is logged.")]
        private Fix abilityAnimationAdditionalWaitBeforeCancelDuration = Fix.One;

        [UnityEngine.SerializeField]
        private FixWrapper maxActionWaitForServerBeforeCancelDuration = new(12f);

        [UnityEngine.SerializeField]
        private FixWrapper maxWaitForEntityControllerCreatedDuration = new(2f);

        [UnityEngine.SerializeField]
        private FixWrapper afterPlayerActionPauseDuration = new(1f);

        [UnityEngine.SerializeField]
        private FixWrapper afterPlayerActionMoveRadiusAppearDuration = new(1f);

        [UnityEngine.SerializeField]
        private FixWrapper afterPlayerStatusEffectPauseDuration = new(1f);

        [UnityEngine.SerializeField]
        private FixWrapper beforeEnemyTurnStaggeredPauseDuration = new(0.25f);

        [UnityEngine.SerializeField]
        private FixWrapper afterEnemyActionPauseDuration = new(1f);

        [UnityEngine.SerializeField]
        private FixWrapper defaultEnemyStatusEffectPauseDuration = new(1f);

        /// <summary>
        /// Serialized as enemyEndTurn... but read through EndEnemyTurnStatusEffectPauseDuration;
        /// Unity matches saved values by field name, so renaming the field would drop the value
        /// stored in existing assets.
        /// </summary>
        [UnityEngine.SerializeField]
        private FixWrapper enemyEndTurnStatusEffectPauseDuration = new(1f);

        [UnityEngine.SerializeField]
        private FixWrapper afterEndPlayerTurnPauseDuration = new(1f);

        [UnityEngine.SerializeField]
        private FixWrapper afterEndEnemyTurnPauseDuration = new(1f);

        [UnityEngine.SerializeField]
        private FixWrapper afterAiSetIntentPauseDuration = new(1f);

        [UnityEngine.SerializeField]
        private FixWrapper movePathVelocity = new(1f);

        [UnityEngine.SerializeField]
        private FixWrapper animationOnDeathDuration = new(1f);

        [UnityEngine.SerializeField, Tooltip("The player rotation speed in degrees per second")]
        private FixWrapper playerRotationSpeed = new(720f);

        [UnityEngine.SerializeField, Tooltip("The speed a remote player interpolates to its expected position")]
        private FixWrapper moveToExpectedSpeed = new(0.1f);

        /// <summary>
        /// Read with the tooltips on either side, the defaults make a remote player 6 units off
        /// teleport, while one within 0.1 units stops its run animation.
        /// </summary>
        [UnityEngine.SerializeField, Tooltip("If a remote player is this far from its expected position, it teleports there")]
        private FixWrapper moveToExpectedTeleportDist = new(6f);

        [UnityEngine.SerializeField, Tooltip("The distance from its expected position a remote player stops its run animation")]
        private FixWrapper moveToExpectedReachedDestDist = new(0.1f);

        /// <summary>
        /// Returned separately from minSecondsChatter; this class never combines the two values.
        /// </summary>
        [UnityEngine.SerializeField]
        private FixWrapper secondsPerChatterChar = new(0.25f);

        [UnityEngine.SerializeField]
        private FixWrapper minSecondsChatter = new(5f);

        /// <summary>
        /// Dialogue event references come back exactly as assigned in the asset, and are null when
        /// left unassigned; this one is exposed as HubInitialDialogueEvent.
        /// </summary>
        [UnityEngine.SerializeField]
        private NpcDialogueEventData initialDialogueEvent;

        [UnityEngine.SerializeField]
        private NpcDialogueEventData prologueDialogueEvent;

        /// <summary>
        /// With the defaults, interaction reaches 3.1 units and chatter 2 units.
        /// </summary>
        [UnityEngine.SerializeField]
        private FixWrapper proximityInteractDistance = new(3.1f);

        [UnityEngine.SerializeField]
        private FixWrapper proximityChatterDistance = new (2f);

        [UnityEngine.SerializeField]
        private FixWrapper timeBeforeClearingAnimationErrorMessagesInSeconds = new(5f);

        [UnityEngine.SerializeField]
        private FixWrapper abilityInputQueueTimeout = new(1f);

        /// <summary>
        /// Each hold action has a minimum and a full threshold, both 0.2 by default and returned
        /// independently of each other.
        /// </summary>
        [UnityEngine.SerializeField]
        private FixWrapper endTurnMinimumHoldThreshold = new(0.2f);

        [UnityEngine.SerializeField]
        private FixWrapper endTurnHoldThreshold = new(0.2f);

        [UnityEngine.SerializeField]
        private FixWrapper dropItemMinimumHoldThreshold = new(0.2f);

        [UnityEngine.SerializeField]
        private FixWrapper dropItemHoldThreshold = new(0.2f);

        [UnityEngine.SerializeField]
        private FixWrapper skipCinematicMinimumHoldThreshold = new(0.2f);

        [UnityEngine.SerializeField]
        private FixWrapper skipCinematicHoldThreshold = new(0.2f);

        [UnityEngine.SerializeField]
        private FixWrapper maxVirtualReticleDistance = new(17f);

        [UnityEngine.SerializeField]
        private FixWrapper gamepadAimDeadzone = new(0.2f);

        /// <summary>
        /// Each read converts again with ToFix; this object keeps no converted value.
        /// </summary>
        public Fix CameraRotationSpeed => cameraRotationSpeed.ToFix();

        public Fix AITargetingGridSpacingInUnits => aiTargetingGridSpacingInUnits.ToFix();

        public Fix MaxAnimationWaitBeforeCancelDuration => maxAnimationWaitBeforeCancelDuration.ToFix();

        public Fix SpawnAnimationAdditionalWaitBeforeCancelDuration => spawnAnimationAdditionalWaitBeforeCancelDuration;

        public Fix AbilityAnimationAdditionalWaitBeforeCancelDuration => abilityAnimationAdditionalWaitBeforeCancelDuration;

        public Fix MaxActionWaitForServerBeforeCancelDuration => maxActionWaitForServerBeforeCancelDuration.ToFix();

        public Fix MaxWaitForEntityControllerCreatedDuration => maxWaitForEntityControllerCreatedDuration.ToFix();

        public Fix AfterPlayerActionPauseDuration => afterPlayerActionPauseDuration.ToFix();

        public Fix AfterPlayerActionMoveRadiusAppearDuration => afterPlayerActionMoveRadiusAppearDuration.ToFix();

        public Fix AfterPlayerStatusEffectPauseDuration => afterPlayerStatusEffectPauseDuration.ToFix();

        public Fix BeforeEnemyTurnStaggeredPauseDuration => beforeEnemyTurnStaggeredPauseDuration.ToFix();

        public Fix AfterEnemyActionPauseDuration => afterEnemyActionPauseDuration.ToFix();

        public Fix DefaultEnemyStatusEffectPauseDuration => defaultEnemyStatusEffectPauseDuration.ToFix();

        public Fix EndEnemyTurnStatusEffectPauseDuration => enemyEndTurnStatusEffectPauseDuration.ToFix();

        public Fix AfterEndPlayerTurnPauseDuration => afterEndPlayerTurnPauseDuration.ToFix();

        public Fix AfterEndEnemyTurnPauseDuration => afterEndEnemyTurnPauseDuration.ToFix();

        public Fix AfterAiSetIntentPauseDuration => afterAiSetIntentPauseDuration.ToFix();

        public Fix MovePathVelocity => movePathVelocity.ToFix();

        public Fix AnimationOnDeathDuration => animationOnDeathDuration.ToFix();

        public Fix PlayerRotationSpeed => playerRotationSpeed.ToFix();
        public Fix MoveToExpectedSpeed => moveToExpectedSpeed.ToFix();
        public Fix MoveToExpectedTeleportDist => moveToExpectedTeleportDist.ToFix();
        public Fix MoveToExpectedReachedDestDist => moveToExpectedReachedDestDist.ToFix();
        public Fix SecondsPerChatterChar => secondsPerChatterChar.ToFix();
        public Fix MinSecondsChatter => minSecondsChatter.ToFix();
        public NpcDialogueEventData HubInitialDialogueEvent => initialDialogueEvent;
        public NpcDialogueEventData PrologueDialogueEvent => prologueDialogueEvent;
        public Fix ProximityInteractDistance => proximityInteractDistance.ToFix();
        public Fix ProximityChatterDistance => proximityChatterDistance.ToFix();

        public Fix TimeBeforeClearingAnimationErrorMessagesInSeconds => timeBeforeClearingAnimationErrorMessagesInSeconds.ToFix();

        public Fix AbilityInputQueueTimeout => abilityInputQueueTimeout.ToFix();

        public Fix MaxVirtualReticleDistance => maxVirtualReticleDistance.ToFix();

        public Fix GamepadAimDeadzone => gamepadAimDeadzone.ToFix();
        public Fix EndTurnMinimumHoldThreshold => endTurnMinimumHoldThreshold.ToFix();
        public Fix EndTurnHoldThreshold => endTurnHoldThreshold.ToFix();
        public Fix DropItemMinimumHoldThreshold => dropItemMinimumHoldThreshold.ToFix();
        public Fix DropItemHoldThreshold => dropItemHoldThreshold.ToFix();
        public Fix SkipCinematicMinimumHoldThreshold => skipCinematicMinimumHoldThreshold.ToFix();
        public Fix SkipCinematicHoldThreshold => skipCinematicHoldThreshold.ToFix();

    }

}
