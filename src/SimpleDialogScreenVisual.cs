using System;
using LansaLix.EcsEventSystem;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.SmartFormat.PersistentVariables;
using UnityEngine.UI;

namespace LansaLix
{
    /// <summary>
    /// A dialog: a title named by its dialog type (with its string parameter), up to two buttons, a
    /// countdown and a spinner. Its buttons call back to its screen; escape answers as the second
    /// button when the dialog's escape action says so.
    /// </summary>
    public sealed partial class SimpleDialogScreenVisual : BaseScreenVisual
    {
        public const string ResourceName = nameof(SimpleDialogScreenVisual);

        [SerializeField] private LocalizeStringEvent titleLocEvent;
        [SerializeField] private GameUIButton button1;
        [SerializeField] private GameUIButton button2;
        [SerializeField] private LocalizeStringEvent timerLocEvent;
        [SerializeField] private Spinner spinner;

        public Action OnButton1Pressed;
        public Action OnButton2Pressed;

        private EscapeHotkeyAction escapeHotkeyAction;

        public override string GetResourceName() => ResourceName;

        public override Selectable FirstGamepadSelectable => button1.GetSelectable();

        /// <summary>
        /// The second button shows only for a dialog with an answer of its own; a waiting dialog,
        /// with its spinner, has no first button either.
        /// </summary>
        public void Set(OpenParams openParams)
        {
            var title = new LocalizedString(nameof(DialogType), openParams.titleDialogType.ToString());
            if (!string.IsNullOrEmpty(openParams.stringParam.name))
            {
                title[openParams.stringParam.name] = new StringVariable { Value = openParams.stringParam.value };
            }
            titleLocEvent.StringReference = title;
            button1.gameObject.SetActive(!openParams.showSpinner);
            button2.gameObject.SetActive(openParams.button2Callback != null);
            timerLocEvent.gameObject.SetActive(openParams.showTimer);
            spinner.SetVisible(openParams.showSpinner);
            escapeHotkeyAction = openParams.escapeHotkeyAction;
            SetVisible(true);
        }

        public void SetSecondsLeft(int secondsLeft)
        {
            timerLocEvent.SetIntVariable("seconds", secondsLeft);
        }

        public override bool ApplyScreenInput(InputSignal inputSignal, EcsComponents comps)
        {
            if (button1.TryTrigger(inputSignal))
            {
                OnButton1Pressed?.Invoke();
                return true;
            }
            bool isEscape = inputSignal.InputName == GameInputName.EscapeScreen || inputSignal.InputName == GameInputName.BGeneric;
            if (button2.TryTrigger(inputSignal) || (isEscape && escapeHotkeyAction == EscapeHotkeyAction.Button2))
            {
                OnButton2Pressed?.Invoke();
                return true;
            }
            return false;
        }
    }
}
