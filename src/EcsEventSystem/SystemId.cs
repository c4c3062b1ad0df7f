namespace LansaLix.EcsEventSystem
{
    /// <summary>
    /// Names a system to the event system: each event remembers which systems have handled it.
    /// </summary>
    public enum SystemId
    {
        PartySystem,
        OfflineModeSystem,
        ScreenSystem,
        RunStartScreen,
        RunDetailsScreen,
        PartyInviteScreen,
        RadialMenuScreen,
        ChatScreen,
        HudRunInfoScreen,
        GeneralDialogScreen,
        PartyMatchmakingDialogScreen,
        ErrorDialogScreen,
        PlayerInteractScreen,
        LogbookScreen,
        VisualEffects,
    }
}
