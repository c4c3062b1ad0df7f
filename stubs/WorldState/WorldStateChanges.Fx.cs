// Stand-in for the simulation's world-state changes the effects read (the simulation is not here): plain records of what changed, and the list of a simulated frame's changes.
using System.Collections.Generic;
using FixedPointy;

namespace LansaLix.Ares
{
    public sealed partial class WorldStateChangeCollection : WorldStateChangeCollection.IReadonly
    {
        private readonly List<WorldStateChange> changes = new List<WorldStateChange>();

        public IReadOnlyList<WorldStateChange> WorldStateChangesListRo => changes;

        public void Add(WorldStateChange change) => changes.Add(change);

        public partial interface IReadonly
        {
            IReadOnlyList<WorldStateChange> WorldStateChangesListRo { get; }
        }
    }

    public sealed partial record WorldStateChangeUnitAdded
    {
        public EntityHandle EntityHandle => Unit;
        public FixVec2 WorldPosition => InitialPosition;
    }

    public sealed record WorldStateChangeUnitPlayAbility(EntityHandle UnitEntityHandle, AbilityData AbilityData, bool WasPlayedFromActionNode, FixVec2 ModifiedTargetWorldPosition) : WorldStateChange;
    public sealed record WorldStateChangeUnitFinishPlayAbility(EntityHandle UnitEntityHandle, AbilityData AbilityData) : WorldStateChange;
    public sealed record WorldStateChangeDamageUnit(EntityHandle SourceEntityHandle, EntityHandle UnitEntityHandle, AbilityData AbilityData, StatusEffectData StatusEffectData) : WorldStateChange;
    public sealed record WorldStateChangeActionBegin(ActionState ActionState) : WorldStateChange;
    public sealed record WorldStateChangeActionEnd : WorldStateChange;
    public sealed record WorldStateChangeActionStackBegin : WorldStateChange;
    public sealed record WorldStateChangeActionStackEnd : WorldStateChange;
    public sealed record WorldStateChangeActionPlayVfx(ActionData ActionData, EntityHandle TargetEntityHandle) : WorldStateChange;
    public sealed record WorldStateChangeTeleportUnit(EntityHandle UnitHandle) : WorldStateChange;
    public sealed record WorldStateChangeAbilityUnlocked(EntityHandle SourceEntityHandle, AbilityData AbilityData) : WorldStateChange;
    public sealed record WorldStateChangeAbilityAscended(EntityHandle SourceEntityHandle, string FromAbilityDataId, string ToAbilityDataId) : WorldStateChange;
    public sealed record WorldStateChangeAbilityUpgraded(EntityHandle SourceEntityHandle, AbilityData AbilityData) : WorldStateChange;
    public sealed record WorldStateChangeUnitStatusEffectStacksRemoved(EntityHandle CasterUnitEntityHandle, EntityHandle TargetUnitEntityHandle, StatusEffectData StatusEffectData, int NewStacksValue) : WorldStateChange;
    public sealed record WorldStateChangeChannelingStarted(EntityHandle PlayerHandle, EntityHandle InteractableHandle) : WorldStateChange;
    public sealed record WorldStateChangeChannelingStopped(EntityHandle PlayerHandle, PlayerVotingHelper.EndVoteReason Reason) : WorldStateChange;
    public sealed record WorldStateChangePartyVoteAgreedOnInteractable(string PartyId, EntityHandle InteractableHandle) : WorldStateChange;
    public sealed record WorldStateChangeGenericInteractableChoiceFinished(EntityHandle InteractableHandle) : WorldStateChange;
    public sealed record WorldStateChangeNewRunVoteFinished : WorldStateChange;
    public sealed record WorldStateChangeStageChanged : WorldStateChange;
    public sealed record WorldStateChangeSetNarrativeStageMode(bool IsNarrativeStageMode) : WorldStateChange;
    public sealed record WorldStateChangeClassSelected(EntityHandle UnitEntityHandle) : WorldStateChange;
    public sealed record WorldStateChangeRemotePlayerMovementFrame(EntityHandle UnitEntityHandle) : WorldStateChange;
    public sealed record WorldStateChangeSpecialRewardGranted(EntityHandle UnitEntityHandle, string RewardGuid, bool IsGranted) : WorldStateChange;

    /// <summary>
    /// Why a player's vote at an interactable ended.
    /// </summary>
    public static partial class PlayerVotingHelper
    {
        public enum EndVoteReason
        {
            PlayerCanceled,
            PlayerPartyChanged,
        }
    }
}
