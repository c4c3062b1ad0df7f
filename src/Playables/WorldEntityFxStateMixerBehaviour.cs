/*
 * Drives FX states on a bound controller from Timeline clips. Each frame, every clip input at full
 * weight either activates its state once or deactivates it. Just before a clip's first activation,
 * any earlier clips that were skipped over are activated in order. A clip that names an
 * interaction state, when bound to the interactable controller subtype, sets or clears a visual
 * override instead of an FxState.
 */
using LansaLix.Ares;
using UnityEngine;
using UnityEngine.Playables;

namespace LansaLix.Playables
{
  public class WorldEntityFxStateMixerBehaviour : PlayableBehaviour
  {
    /// <summary>
    /// Controller the track drives. It is read from the output's user data when play starts, with
    /// the frame's player data as a fallback.
    /// </summary>
    private WorldEntityFxStateController trackBinding;

    public override void OnBehaviourPlay(
      Playable playable,
      FrameData info)
    {
      object userData = info.output.GetUserData();
      this.trackBinding = userData as WorldEntityFxStateController;
    }

    public override void ProcessFrame(
      Playable playable,
      FrameData info,
      object playerData)
    {
      // If user data gave no controller, player data is tried, and the frame does nothing while
      // the controller is missing or destroyed.
      if ((UnityEngine.Object) this.trackBinding == (UnityEngine.Object) null)
        this.trackBinding = playerData as WorldEntityFxStateController;
      if (!(bool) (UnityEngine.Object) this.trackBinding)
        return;
      int inputCount = playable.GetInputCount();
      for (int index = 0; index < inputCount; ++index)
      {
        ScriptPlayable<WorldEntityFxStateBehaviour> input = (ScriptPlayable<WorldEntityFxStateBehaviour>) playable.GetInput(index);
        WorldEntityFxStateBehaviour behaviour = input.GetBehaviour();
        // Only inputs at exactly full weight act, so partly blended frames change nothing until a
        // clip fully owns the track.
        if ((double) playable.GetInputWeight(index) == 1.0)
        {
          if (behaviour.isActive)
          {
            if (!behaviour.wasActivated)
            {
              // Earlier clips are caught up in order first, so jumping past them still applies
              // their states before this one. When the index is 0 the range is empty.
              this.ActivateFxStateClipsInRange(playable, 0, index - 1);
              this.ActivateFxState(index, behaviour);
            }
          }
          else
            this.DeactivateFxState(index, behaviour);
        }
      }
    }

    private void ActivateFxStateClipsInRange(Playable playable, int firstIndex, int lastIndex)
    {
      // Guards the empty range passed for the first clip, where lastIndex is -1.
      if (firstIndex < 0 || lastIndex < firstIndex)
        return;
      for (int index = firstIndex; index <= lastIndex; ++index)
      {
        ScriptPlayable<WorldEntityFxStateBehaviour> input = (ScriptPlayable<WorldEntityFxStateBehaviour>) playable.GetInput(index);
        WorldEntityFxStateBehaviour behaviour = input.GetBehaviour();
        // A previous local time of zero is taken here as a clip the playhead has not played
        // through. Clips already activated or not active are left alone.
        if (behaviour.isActive && !behaviour.wasActivated && input.GetPreviousTime() == 0.0)
          this.ActivateFxState(index, behaviour);
      }
    }

    private void ActivateFxState(int index, WorldEntityFxStateBehaviour input)
    {
      // The flag is set before any check, so a clip that fails validation is not retried by
      // ProcessFrame and its warning is not repeated every frame.
      input.wasActivated = true;
      // The interaction state wins only when the bound controller is the interactable subtype;
      // otherwise the plain FxState path below runs.
      if (input.interactionState != (UnityEngine.Object) null && this.trackBinding is WorldInteractableFxStateController interactableFxStateController)
      {
        if (!interactableFxStateController.HasFxState(input.interactionState.GetHandle()))
        {
          LansaLix.Log.Warning(LogGroups.Gameplay, $"[EntityFxStateTimeline] Bound InteractableFxStateController does not have '{input.interactionState}' slotted for Clip[{index}]:  {((Component) this.trackBinding).gameObject.name} (objID: {((UnityEngine.Object) ((Component) this.trackBinding).gameObject).GetInstanceID()})");
          return;
        }
        if ((UnityEngine.Object) interactableFxStateController.InteractableController != (UnityEngine.Object) null)
          interactableFxStateController.InteractableController.SetVisualOverrideState(input.interactionState.GetHandle());
        return;
      }
      if (input.FxState == FxState.Invalid)
      {
        LansaLix.Log.Warning(LogGroups.Gameplay, $"[EntityFxStateTimeline] Clip[{index}] has an invalid FxState param:  {((Component) this.trackBinding).gameObject.name} (objID: {((UnityEngine.Object) ((Component) this.trackBinding).gameObject).GetInstanceID()})");
        return;
      }
      if (!this.trackBinding.HasFxState(input.FxState))
      {
        LansaLix.Log.Warning(LogGroups.Gameplay, $"[EntityFxStateTimeline] Bound FxStateController does not have '{input.fxStateName}' slotted for Clip[{index}]:  {((Component) this.trackBinding).gameObject.name} (objID: {((UnityEngine.Object) ((Component) this.trackBinding).gameObject).GetInstanceID()})");
        return;
      }
      // The state is requested with no prediction id and with the persistent and exclusive options
      // combined as flags.
      this.trackBinding.ActivateFxState(input.FxState, PredictionId.Invalid, FxStateOption.PersistentActivation | FxStateOption.ExclusiveActivation);
    }

    private void DeactivateFxState(int index, WorldEntityFxStateBehaviour input)
    {
      // Follows the same split as activation. It does not check wasActivated, so it runs on every
      // full-weight frame of an inactive clip.
      if (input.interactionState == (UnityEngine.Object) null || !(this.trackBinding is WorldInteractableFxStateController interactableFxStateController))
      {
        this.trackBinding.DeactivateFxState(input.FxState);
      }
      else
      {
        if (!((UnityEngine.Object) interactableFxStateController.InteractableController != (UnityEngine.Object) null))
          return;
        interactableFxStateController.InteractableController.ClearVisualOverrideState();
      }
    }
  }
}
