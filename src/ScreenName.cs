/*
 * Names each screen the UI can show. ScreenSystem maps each name to the screen class marked with
 * it through ScreenNameAttribute.
 */
namespace LansaLix
{
    public enum ScreenName
    {
        ErrorDialog,
        GeneralDialog,
        PartyMatchmakingDialog,
        RunStart,
        RunDetails,
        PartyInvite,
        PartyDetails,
        RadialMenu,
        HudRunInfo,
        StatDetails,
        Logbook,
        Cosmetics,
        LevelPassStore,
        EmotePlay,
        Pause,
        Chat,
        DragDrop,
        NpcDialogue,
        Loading,
        PlayerInteract,
    }
}
