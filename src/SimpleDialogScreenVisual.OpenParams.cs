/*
 * Holds what a simple dialog is opened with: the title's dialog type and one named string for it,
 * the callbacks of its buttons and timer, whether its countdown and spinner show, and what escape
 * does.
 */
using System;

namespace LansaLix
{
    public partial class SimpleDialogScreenVisual
    {
        public enum EscapeHotkeyAction
        {
            None,
            Button2,
        }

        /// <summary>
        /// What a simple dialog shows and what its buttons do.
        /// </summary>
        public sealed class OpenParams : IScreenOpenParams
        {
            public DialogType titleDialogType;
            /// <summary>
            /// An empty or null name leaves the title without a parameter, and the value is then
            /// not read.
            /// </summary>
            public (string name, string value) stringParam;
            public Action button1Callback;
            public Action button2Callback;
            public Action timerExpiredCallback;
            public float timerSeconds;
            public bool showTimer;
            public bool showSpinner;
            public EscapeHotkeyAction escapeHotkeyAction;

            public OpenParams()
            {
            }

            public OpenParams(DialogType titleDialogType)
            {
                this.titleDialogType = titleDialogType;
            }
        }
    }
}
