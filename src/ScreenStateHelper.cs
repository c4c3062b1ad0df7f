namespace LansaLix
{
    /// <summary>
    /// How a screen opens and closes. A screen closes either on the screen system's request
    /// (CheckCloseScreen) or by itself (SetMustClose); one that closes itself counts as open only
    /// while its visual is shown. Once its closing fade has begun it no longer counts as open.
    /// </summary>
    public sealed class ScreenStateHelper
    {
        private bool mustClose;

        public bool ClosesOnRequest { get; private set; }
        public bool IsClosing { get; private set; }

        public void CheckCloseScreen()
        {
            ClosesOnRequest = true;
        }

        public void SetMustClose()
        {
            mustClose = true;
        }

        public void BeginClose()
        {
            IsClosing = true;
        }

        public bool IsOpen(BaseScreenVisual visual)
        {
            return visual != null && !IsClosing && (!mustClose || visual.IsVisible());
        }
    }
}
