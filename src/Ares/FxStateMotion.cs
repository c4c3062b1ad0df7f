/*
 * Turns animation clip starts into motion effect states. Binding registers this effect's handle as
 * the viewer's motion effect instance, and unbinding clears it. Each clip start, and each
 * non-looping animator state start, activates the effect state mapped to that clip as persistent
 * and exclusive. A clip with no mapping deactivates all effect states.
 */
using UnityEngine;

namespace LansaLix.Ares
{
    [AddComponentMenu("FxState Motion")]
    public class FxStateMotion : FxStateController
    {
        public override void BindEntityFxStateController(IDataViewerFxStateController viewerFxStateController, FxHandle handle)
        {
            BindEntityFxStateControllerInternal(viewerFxStateController);
            // Registration follows the internal bind, so the viewer controller points at this
            // handle only after binding is done.
            viewerFxStateController.RegisterMotionFxInstance(handle);
        }

        public override void UnbindEntityController()
        {
            // The registration is cleared only while the viewer controller still exists. An
            // invalid handle marks that no motion effect is registered.
            if (!BoundViewerFxStateController.IsNullOrDestroyed())
            {
                BoundViewerFxStateController.RegisterMotionFxInstance(FxHandle.Invalid);
            }
            UnbindEntityControllerInternal();
        }


        [SerializeField]
        FxStateChangeListAnimIDs fxStateChangeListAnimIDs = new FxStateChangeListAnimIDs();

        public override IFxStateChangeList FxStateChangeList
        {
            get { return fxStateChangeListAnimIDs; }
        }

        public override void OnAnimationServiceInitialized()
        {
        }

        public override void OnAnimationServiceDeinitialized()
        {
        }

        public override void OnAnimationServiceClipStarted(AnimationClip clip)
        {
            if (fxStateChangeListAnimIDs.HasFxState(clip))
            {
                // An already active state is left alone instead of being activated again.
                if (fxStateChangeListAnimIDs.IsFxStateActive(clip))
                {
                    return;
                }

                // Exclusive activation leaves only this clip's state active, and persistent
                // activation keeps it active until another clip changes it.
                fxStateChangeListAnimIDs.ActivateFxState(
                    animClip: clip,
                    predictionId: PredictionId.Invalid,
                    FxStateOption.PersistentActivation |
                    FxStateOption.ExclusiveActivation);
            }
            else
            { 
                // A clip with no mapped state turns off every motion effect state.
                fxStateChangeListAnimIDs.DeactivateAllFxStates();
            }
        }

        public override void OnAnimationServiceClipFinished(string stateName, AnimationClip clip)
        {
        }

        public override void OnAnimationServiceAnimatorStateStarted(int stateShortNameHash, int stateFullPathHash, AnimationClip clip, bool looped)
        {
            // Looping restarts are ignored, so a looping state's effect is not re-evaluated on
            // every cycle.
            if (!looped)
            {
                if (fxStateChangeListAnimIDs.HasFxState(clip))
                {
                    if (fxStateChangeListAnimIDs.IsFxStateActive(clip))
                    {
                        return;
                    }

                    fxStateChangeListAnimIDs.ActivateFxState(
                        animClip: clip,
                        predictionId: PredictionId.Invalid,
                        FxStateOption.PersistentActivation |
                        FxStateOption.ExclusiveActivation);
                }
                else
                {
                    fxStateChangeListAnimIDs.DeactivateAllFxStates();
                }
            }
        }
    }
}
