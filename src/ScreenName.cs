namespace LansaLix
{
    public enum ScreenName
    {
        ErrorDialog,
        GeneralDialog,
        PartyMatchmakingDialog,
        Loading,
    }
}
