using System.Collections;
using FixedPointy;
using UnityEngine;

namespace LansaLix.Ares
{
    /// <summary>
    /// Add this to a prefab that you want spawned as a prediction fx for a controlled actor.
    /// The prediction is controlled using UpdateIndicator().
    /// </summary>
    [AddComponentMenu("FxIndicator Movement", 32)]
    public class FxIndicatorMovement : FxController
    {
        //  INSPECTOR PROPERTIES

        [SerializeField] private float toggleDuration = 0.5f;
        /// <summary>
        /// Seconds over which reSizeFxCurve is sampled. The curve is evaluated with t from 0 to 1
        /// across this span.
        /// </summary>
        [SerializeField] private float resizeFxDuration = 0.25f;

        //Directional indicator is the closest pip to player
        [SerializeField, AssertNotNull]
        private FxElementMovementPip directionPip;

        //Center indicator is the yellow mark that fades in and rotates when the player reaches its radius end
        [SerializeField, AssertNotNull]
        private FxElementMovementPip centerPip;

        //Remaining circle is the area in front of movement radius that indicates how far the player reaches with each point of movement
        [SerializeField, AssertNotNull]
        private FxElementMovementRemainingRing movementRemainingCircle;

        //Movement ring is the faint ring around players that indicates maximum circle that player can travel on a particular turn
        [SerializeField, AssertNotNull]
        private MovementRingIndicator movementRing;

        //General fx settings
        [SerializeField] private AnimationCurve reSizeFxCurve;


        //  Private Properties
        private float elapsedCurveTime;
        /// <summary>
        /// Set when a radius change starts the resize curve. It stays set until the curve has run
        /// past resizeFxDuration.
        /// </summary>
        private bool isPlayingResizeFx = false;
        /// <summary>
        /// Non-null while the indicator is in its hidden toggle window. UpdateIndicator neither
        /// re-shows elements nor advances the resize during that window.
        /// </summary>
        private Coroutine toggleCoroutine = null;

        /// <summary>
        /// Last start position and radius seen, kept so UpdateIndicator can detect changes.
        /// movementRadius starts at 0, so the first call with a nonzero radius counts as a change.
        /// </summary>
        private FixVec2 worldPosition = new FixVec2(0,0);
        private float movementRadius;
        /// <summary>
        /// Starts at zero, so a first call with a zero center never pushes the center to the child
        /// elements.
        /// </summary>
        private FixVec2 combatZoneCenter = FixVec2.Zero;

        //  Public API

        // This needs additional setting of the camera for child Fx elements!
        public override void BindCamera(Cinemachine.CinemachineVirtualCamera setCamera, Cinemachine.CinemachineBrain worldCameraBrain = null)
        {
            // Only these three children take the camera. movementRemainingCircle is not bound
            // here.
            centerPip.BindCamera(setCamera, worldCameraBrain);
            directionPip.BindCamera(setCamera, worldCameraBrain);
            movementRing.BindCamera(setCamera, worldCameraBrain);
        }

        public override void UnbindCamera()
        {
            centerPip.UnbindCamera();
            directionPip.UnbindCamera();
            movementRing.UnbindCamera();  
        }

        /// <summary>
        /// The IsVfxInitialized guard keeps repeated calls from re-initialising the children. Any
        /// pending toggle is stopped before the base init.
        /// </summary>
        public override void VfxSystemInitController(VisualEffectsSystem.State.IFxRequest fxRequest = null, VisualEffectsSystem.Components comps = null)
        {
            if (!IsVfxInitialized)
            {
                centerPip.VfxSystemInitController(this);
                directionPip.VfxSystemInitController(this);
                movementRing.VfxSystemInitController(this);

                KillToggleCoroutine();
                OnVfxSystemInitInternal(fxRequest, comps);
            }
        }

        public override void VfxSystemDeinitController()
        {
            if (IsVfxInitialized)
            {
                centerPip.VfxSystemDeinitController();
                directionPip.VfxSystemDeinitController();
                movementRing.VfxSystemDeinitController();

                KillToggleCoroutine();
                OnVfxSystemDeinitInternal();
            }
        }

        /// <summary>
        /// Children spawn hidden. UpdateIndicator decides which ones to show.
        /// </summary>
        public override void Spawn(bool isVisible = true)
        {
            if (!IsSpawned)
            {
                centerPip.Spawn(false);
                directionPip.Spawn(false);
                movementRing.Spawn(false);

                KillToggleCoroutine();
                SpawnInternal(isVisible);
            }
        }

        public override void Despawn(bool isVisible = true)
        {
            if (IsSpawned)
            {
                centerPip.Despawn();
                directionPip.Despawn();
                movementRing.Despawn();

                KillToggleCoroutine();
                DespawnInternal(isVisible);
            }
        }

        /// <summary>
        /// Stopping the toggle also clears its handle, so the next UpdateIndicator can show the
        /// elements again.
        /// </summary>
        public override void Kill(ParticleSystemStopBehavior behavior = ParticleSystemStopBehavior.StopEmitting)
        {
            KillToggleCoroutine();
            KillInternal(behavior);
        }

        //  Update indicator.
        public void UpdateIndicator(FixVec2 worldStartPos, FixVec2 worldEndPos, float radius, FixVec2 setCombatZoneCenter, bool godModeEnabled, bool showAltDisplay = false)
        {
            FixVec2 relativeStartPosScene = worldStartPos;
            FixVec2 relativeEndPosScene = worldEndPos;

            Vector3 startPos = relativeStartPosScene.FixVec2ToVector3();
            Vector3 endPos = relativeEndPosScene.FixVec2ToVector3();
            float dist = (endPos - startPos).magnitude;
            Vector3 dir = (endPos - startPos).normalized;

            // While the toggle window runs, everything stays hidden. Outside it, only inactive
            // elements are switched on, and the ring only when god mode is off.
            if (toggleCoroutine == null)
            {
                if (!movementRing.gameObject.activeInHierarchy)
                {
                    movementRing.gameObject.SetActive(!godModeEnabled);
                }
                if (!centerPip.gameObject.activeInHierarchy)
                {
                    centerPip.gameObject.SetActive(true);
                }

                // The direction pip is hidden when start equals end (zero direction) or god mode
                // is on.
                directionPip.gameObject.SetActive(dir != Vector3.zero && !godModeEnabled);
            }
             
            // Fallback so the pips still get a usable rotation when start equals end; a distance
            // of 0 gives Vector3.forward.
            dir = dist > 0.0f ? dir : Vector3.forward;

            // Approximately keeps float noise in the radius from restarting the toggle.
            bool radiusChanged = !Mathf.Approximately(movementRadius, radius);
            bool playerPositionChanged = worldPosition != worldStartPos;

            // A change in radius or player position hides everything for toggleDuration. Further
            // changes during that window do not restart it.
            if (toggleCoroutine == null && (radiusChanged || playerPositionChanged))
            {
                toggleCoroutine = StartCoroutine(ToggleIndicator());
            }

            movementRemainingCircle.UpdateMovementRemainingRing(dist, radius, worldEndPos.FixVec2ToVector3() + offsetRoot, showAltDisplay);
            // Stored after the comparison above, so the next call compares against this one.
            worldPosition = worldStartPos;

            // Update position of root
            SetFxPosition(relativeStartPosScene.FixVec2ToVector3());

            // Children are updated only when the combat center actually changes.
            if (combatZoneCenter != setCombatZoneCenter)
            {
                combatZoneCenter = setCombatZoneCenter;
                movementRing.UpdateVisuals(combatZoneCenter);

                directionPip.UpdateCombatCenter(combatZoneCenter);
                movementRemainingCircle.UpdateCombatCenter(combatZoneCenter);
                centerPip.UpdateCombatCenter(combatZoneCenter);
            }

            // movementRadius is stored here even during a toggle window, so the same radius will
            // not retrigger. The resize then plays once the window ends.
            if (radiusChanged)
            {
                //Rotate center
                elapsedCurveTime = 0;
                isPlayingResizeFx = true;
                movementRadius = radius;

                //Center is at 0 distance, so pass in 0.
                movementRing.UpdateRadius(radius);
                // Radius 0 places the center pip at the start position, facing dir.
                centerPip.UpdatePipPositionAndRotation(offsetRoot, 0, startPos, dir);
            }

            //Update direction pip always, since we still need to rotate it around when player is moving.
            directionPip.UpdatePipPositionAndRotation(offsetRoot, radius, startPos, dir);

            // Advances one step per UpdateIndicator call using Time.deltaTime, so the resize only
            // progresses while this method is being called.
            if (toggleCoroutine == null && isPlayingResizeFx)
            {
                UpdateResizeFx();
            }
        }

        public override void VfxSystemUpdateController(VisualEffectsSystem.Components comps, float deltaTime)
        {
            VfxSystemUpdateControllerInternal(comps, deltaTime);
        }

        //  PRIVATE METHODS

        private IEnumerator ToggleIndicator()
        {
            //Deactivate all elements for set toggle duration.
            movementRing.gameObject.SetActive(false);
            centerPip.gameObject.SetActive(false);
            directionPip.gameObject.SetActive(false);

            //Stop coroutine after period of time.
            yield return CoroutineHelper.WaitForSeconds(toggleDuration);
            // Clearing the handle from inside the coroutine is what lets UpdateIndicator show the
            // elements again.
            KillToggleCoroutine();
        }

        private void KillToggleCoroutine()
        {
            if (toggleCoroutine != null)
            {
                StopCoroutine(toggleCoroutine);
            }
            // Always nulls the handle, even when nothing was running.
            toggleCoroutine = null;
        }

        private void UpdateResizeFx()
        {
            if (!isPlayingResizeFx)
            {
                return;
            }

            // Once past the duration, scale snaps back to 1 so the curve's final value does not
            // persist.
            if (elapsedCurveTime > resizeFxDuration)
            {
                isPlayingResizeFx = false;
                transform.localScale = Vector3.one;
                return;
            }

            // Example: duration 0.25 and elapsed 0.125 give t = 0.5.
            var t = Mathf.Clamp(elapsedCurveTime / resizeFxDuration, 0, 1f);
            var resizeValue = reSizeFxCurve.Evaluate(t);
            transform.localScale = new Vector3(resizeValue, resizeValue, resizeValue);
            // Time advances after sampling, so the first step samples t = 0.
            elapsedCurveTime += Time.deltaTime;
        }
    }
}
