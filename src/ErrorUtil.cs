using LansaLix.EcsEventSystem;

namespace LansaLix
{
    public static class ErrorUtil
    {
        /// <summary>
        /// Shows the error dialog of dialogType.
        /// </summary>
        public static void GoToErrorState(EventDB eventDB, DialogType dialogType)
        {
            eventDB.AddEvent(EventScreenOpen.Create(ScreenName.ErrorDialog, new SimpleDialogScreenVisual.OpenParams(dialogType)));
        }
    }
}
