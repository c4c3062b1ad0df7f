namespace LansaLix
{
    /// <summary>
    /// Names the screen that holds loaded assets, so they can be let go with it.
    /// </summary>
    public readonly struct ScreenAssetOwnerId
    {
        private readonly ScreenName screenName;

        public ScreenAssetOwnerId(ScreenName setScreenName)
        {
            screenName = setScreenName;
        }
    }
}
