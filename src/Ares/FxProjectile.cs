using FixedPointy;
using UnityEngine;

namespace LansaLix.Ares
{
    /// <summary>
    /// Projectile fx that tweens from the targeting start to the end, then applies its
    /// OnArrivedOptions.
    /// </summary>
    [AddComponentMenu("FxProjectile")]
    public class FxProjectile : FxController
    {
        //  PUBLIC DATATYPES

        public enum Trajectory
        {
            Linear,         //  Straight line to destination
            Parabolic,      //  A straight line with a parabolic height change - no loop back to ground.
            Bouncy,
        }

        public enum OnArrivedOptions
        {
            HideAll,                 //  Hide all particle emitters (immediately).
            HideAfterParticlesDone,  //  Hide all particle emitters after all systems are no longer alive.
            HideSubObject,           //  Hide a single object that is a child of this particle system.
            HideAfterTimeDelay,      //  Hide after a period of time.
        }

        //  INSPECTOR PROPERTIES

        [SerializeField, Space, Tooltip("")]
        private OnArrivedOptions onArrivedOptions = OnArrivedOptions.HideAll;   // What to do on arrived (despawn, hide, etc) options
        
        /// <summary>
        /// When false, the rotation set in BindTargetingParams is kept for the whole flight.
        /// </summary>
        [SerializeField, Space, Tooltip("If TRUE, projectile will face direction of movement each update, otherwise will face target when spawned but keep same orientation")]
        private bool faceMovementDirection = true;

        [SerializeField, Tooltip("Hide this Object (and all its children) when projectile hits target"), Space]
        private Transform hideObjectOnArrived = null;   //  The in-scene object that you want to hide after arrived at destination.
        [SerializeField, Tooltip("Hide this Mesh when projectile hits target")]
        private MeshRenderer hideMeshOnArrived = null;  //  The mesh renderer that you want to hide after arrived at destination.

        /// <summary>
        /// Seconds; only read by HideAfterTimeDelay.
        /// </summary>
        [SerializeField, Range(0.0f, 2.0f), Tooltip(""), Space]
        private float timeDelayOnArrived = 0;
        
        /// <summary>
        /// Unlike the other fx, these roots may be left unassigned; SetGenericFxSize skips
        /// unassigned ones.
        /// </summary>
        [Tooltip("Optional Assets for Small sized Fx should be embedded under this root (toggled on when spawned)"), Space]
        [SerializeField]
        private Transform smallAssetsRoot = null;

        [Tooltip("Optional Assets for Medium sized Fx are embedded under this root (toggled on when spawned)")]
        [SerializeField]
        private Transform mediumAssetsRoot = null;

        [Tooltip("Optional Assets for Large sized Fx are embedded under this root (toggled on when spawned)")]
        [SerializeField]
        private Transform largeAssetsRoot = null;

        [Tooltip("Optional Assets for XLarge sized Fx are embedded under this root (toggled on when spawned)")]
        [SerializeField]
        private Transform extraLargeAssetsRoot = null;

        [Tooltip("Optional Assets for XXLarge sized Fx are embedded under this root (toggled on when spawned)")]
        [SerializeField]
        private Transform extraExtraLargeAssetsRoot = null;

        //  PRIVATE DATA

        private ExpirationTimer waitTimerDespawn = new ExpirationTimer(false, -1);

        private CoreTween projectileTweener;

        //  Temp variables used in for-loop or update
        private Vector3 curPos;
        private Vector3 nextPos;
        private Vector3 deltaPos;
        private Vector3 forward;
        private Vector3 upwards;

        // PUBLIC API

        public bool FaceMovementDirection => faceMovementDirection;
        public float ProjectileVelocity { get; set; }       //  Set during TargetingInitialize
        public Trajectory ProjectileTrajectory { get; set; } //  Set during TargetingInitialize
        public float ProjectileMaxHeight { get; set; }       //  When trajectory is set to parabolic, the amount of height change.  Set during TargetingInitialize
        public float StartDelayTime { get; set; }           //  Usually unused, but you can set in TargetingInitialize
        public VisualEffectsSystem.AbilityPlayedInfo.TargetUnitInfo TargetedUnitData { get; set; }
        public CoreTween ProjectileTweener => projectileTweener;
        public bool MissedTarget { get; set; }  //  Target missed.  Set during SetTargetingData
        public bool IsFirstUpdate { get; set; }
        public bool IsMoving { get; set; }                                                                          //  Is capable of moving (not placed at destination)
        /// <summary>
        /// Only true while moving. Once OnArrived clears IsMoving, this reads false.
        /// </summary>
        public bool HasArrived => IsMoving && projectileTweener.IsCompleted();                                      //  Has arrived at its destination 
        public bool CanReturnHome { get;  set; }                 //  Default to true for now.
        public bool IsReturningHome { get; set; }
        /// <summary>
        /// Never true while IsMoving. A projectile that never started moving (zero flight time) is
        /// judged by its arrival option straight after Spawn.
        /// </summary>
        public bool IsDone                                                                                          //  Is done.  Despawn.
        {
            get
            {
                if (!IsMoving)
                {
                    switch (onArrivedOptions)
                    {
                        //  Hide all emitters AND the Object given to hide
                        case OnArrivedOptions.HideAll:
                        case OnArrivedOptions.HideSubObject:
                            return projectileTweener.IsCompleted();


                        //  Hide after all emitters are finished emitting and no longer alive
                        case OnArrivedOptions.HideAfterParticlesDone:
                            return !IsParticleSystemPlaying();


                        //  Hide after a set period of time
                        case OnArrivedOptions.HideAfterTimeDelay:
                            return waitTimerDespawn.IsTimerExpired();
                    }
                }

                return false;
            }
        }


        public void StartMoving(float flightTime)
        {
            // The tween restarts with the flight time as its duration before IsMoving is set, so
            // HasArrived reads the new tween.
            projectileTweener.Reset(flightTime);
            IsMoving = true;
        }

        public float GetTargetedFlightTime()
        {
            float ret = 0;

            // Zero or negative velocity gives flight time 0, so Play never starts movement.
            if (ProjectileVelocity > 0)
            {
                GetTargetingEndpoints(out Vector3 startPosition, out Vector3 endPosition);
                ret = GetFlightTime(startPosition, endPosition);
            }

            return ret;
        }

        public float GetFlightTime(Vector3 startPosition, Vector3 endPosition)
        {
            float ret = 0;

            if (ProjectileVelocity > 0)
            {
                // Example: 12 units apart at velocity 4 gives 3 seconds.
                ret = (endPosition - startPosition).magnitude / ProjectileVelocity;
            }
            return ret;
        }

        public void OnArrived()
        {
            // The target is cleared before any hide option runs.
            TargetedUnitData = VisualEffectsSystem.AbilityPlayedInfo.TargetUnitInfo.Null;
            IsMoving = false;

            switch (onArrivedOptions)
            {
                //  Hide the entire Fx (includes all emitters) 
                case OnArrivedOptions.HideAll:
                    SetVisible(false);
                    break;


                //  Hide the given object and mesh
                case OnArrivedOptions.HideSubObject:
                    if (hideObjectOnArrived != null)
                    {
                        hideObjectOnArrived.gameObject.SetActive(false);
                    }

                    if (hideMeshOnArrived != null)
                    {
                        hideMeshOnArrived.enabled = false;
                    }

                    break;

                //  Delay hiding all particle emitters after all systems are no longer alive.
                case OnArrivedOptions.HideAfterParticlesDone:
                    StopParticleSystems();
                    break;

                //  Hide after a certain time period
                case OnArrivedOptions.HideAfterTimeDelay:
                    // This is the timer IsDone checks; Despawn stops it.
                    waitTimerDespawn.StartTimer(timeDelayOnArrived);
                    break;
            }
        }

        public Vector3 TweenFxPosition(float deltaTime)
        {
            GetTargetingEndpoints(out var startPosition, out var endPosition);

            // The first update places the projectile at its start without advancing the tween.
            if (IsFirstUpdate)
            {
                IsFirstUpdate = false;
                return startPosition;
            }

            var ret = Vector3.zero;

            switch (ProjectileTrajectory)
            {
                //  Moves in a straight line all the way to target.
                case Trajectory.Linear:
                    ret = projectileTweener.Update(CoreTween.Linear, startPosition, endPosition, deltaTime);
                    break;

                //  Moves in a straight line with a height change.
                case Trajectory.Parabolic:
                    ret = projectileTweener.Update(CoreTween.Linear, startPosition, endPosition, deltaTime);
                    // The height offset comes from the tween's completion fraction and
                    // ProjectileMaxHeight, added on top of the straight-line y.
                    ret.y += CoreTween.ParabolicHeight(ProjectileMaxHeight, projectileTweener.GetPercentCompleted());
                    break;
                    
                case Trajectory.Bouncy:
                    break;
            }

            return ret;
        }

        public void UpdateFxPositionRotation(float deltaTime)
        {
            curPos = GetFxPosition();
            nextPos = TweenFxPosition(deltaTime);
            deltaPos = nextPos - curPos;

            // With no movement, position and rotation are left untouched, which also avoids
            // LookRotation on a zero vector.
            if (Mathf.Approximately(deltaPos.magnitude, 0))
            {
                return;
            }

            SetFxPosition(nextPos);

            if (faceMovementDirection)
            {        
                forward = deltaPos.normalized;
                // Reuses the current up so the projectile keeps its roll instead of snapping to
                // world up.
                upwards = transform.rotation * Vector3.up;
                SetFxRotation(Quaternion.LookRotation(forward, upwards));
            }
        }

        public override void BindTargetingParams(Vector3 originPosition, Vector3 targetPosition)
        {
            var newRot = Quaternion.LookRotation((targetPosition - originPosition).normalized, Vector3.up);
            SetFxRotation(newRot);

            BindTargetingParamsInternal(originPosition, targetPosition);
        }

        public override void Spawn(bool isVisible = true)
        {
            // After the base spawn, anything OnArrived hid on an earlier flight is shown again.
            SpawnInternal(isVisible);
            
            switch (onArrivedOptions)
            {
                case OnArrivedOptions.HideSubObject:
                    if (hideObjectOnArrived != null)
                    {
                        hideObjectOnArrived.gameObject.SetActive(true);
                    }

                    if (hideMeshOnArrived != null)
                    {
                        hideMeshOnArrived.enabled = true;
                    }

                    break;

                case OnArrivedOptions.HideAll:
                    //  Nothing to reset for HideAll, visibility handled above
                    break;

                case OnArrivedOptions.HideAfterParticlesDone:
                    //  Nothing to do, visibility handled above
                    break;

                case OnArrivedOptions.HideAfterTimeDelay:
                    //  Nothing to do, visibility handled above
                    break;
            }

            // IsFirstUpdate makes the next TweenFxPosition return the start position. Movement
            // only begins in Play.
            IsFirstUpdate = true;
            IsMoving = false;
            CanReturnHome = true;
            IsReturningHome = false;
        }

        public override void Despawn(bool isVisible = true)
        {
            // Target, flags and the despawn timer are cleared so a later spawn does not inherit
            // them.
            TargetedUnitData.Clear();
            IsFirstUpdate = false;
            IsMoving = false;
            CanReturnHome = true;
            IsReturningHome = false;
            waitTimerDespawn.StopTimer();
            DespawnInternal(isVisible);
        }

        public override void Play()
        {
            //  Set the position to the start position once.   Must do this as FxController may have not set the correct position for bBoundToObject.
            SetFxPosition(GetTargetingStartPosition());

            // Copies the origin transform's current position and drops the transform reference.
            if (TargetingTransformOrigin != null)
            {
                TargetingPositionOrigin = TargetingTransformOrigin.position;
                TargetingTransformOrigin = null;
            }

            PlayInternal();
            
            //  Start moving?
            var timeToArrive = GetTargetedFlightTime();

            // A zero flight time (no velocity, or start equal to end) leaves IsMoving false.
            if (timeToArrive > 0)
            {
                StartMoving(timeToArrive);
            }
        }
        public override void PlayDelayed(float delaySecs)
        {
            base.PlayDelayed(delaySecs);
        }

        public override void SetGenericFxSize(GenericEntitySize size)
        {
            smallAssetsRoot?.gameObject.SetActive(size == GenericEntitySize.Small);
            mediumAssetsRoot?.gameObject.SetActive(size == GenericEntitySize.Medium);
            largeAssetsRoot?.gameObject.SetActive(size == GenericEntitySize.Large);
            extraLargeAssetsRoot?.gameObject.SetActive(size == GenericEntitySize.ExtraLarge);
            extraExtraLargeAssetsRoot?.gameObject.SetActive(size == GenericEntitySize.ExtraExtraLarge);
        }
    }
}
