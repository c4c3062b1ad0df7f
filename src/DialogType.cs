namespace LansaLix
{
    /// <summary>
    /// The dialogs the simple dialog screen shows; each names its texts.
    /// </summary>
    public enum DialogType
    {
        Party_PlayerInviteReceived,
        Party_UnableToJoin,
        Party_UnableToCreate,
        Party_UnableToFindParty,
        Party_CannotJoinParty,
        Party_CannotChangeGameSession,
        Party_CannotRemoveFromCurrentParty,
        Party_ProblemGettingPartyInfo,
        Party_PartyFoundForPool,
        Party_WaitingForOthers,
        Party_WaitingForServer,
        Party_SomeoneDeclinedRunJoin,
        Network_OfflineCannotSave,
    }
}
