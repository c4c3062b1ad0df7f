/*
 * Keeps a list of option labels, the index of the current option and whether the list is open;
 * ApplyScreenInput and TryClose turn input signals into changes to that state, and callers read it
 * back through the properties.
 */
using System.Collections.Generic;
using LansaLix.EcsEventSystem;

namespace LansaLix
{
    /// <summary>
    /// A game button that opens a list of options. Triggering it opens or closes the list; while
    /// open, the d-pad moves the current option up or down, and back (B or escape) closes it.
    /// </summary>
    public sealed class ArtemisDropdown : GameUIButton
    {
        private readonly List<string> options = new List<string>();

        public int CurrentOptionIndex { get; private set; }
        public int NumEntries => options.Count;
        public bool IsOpen { get; private set; }

        /// <summary>
        /// Copies the given labels into the list, so later changes to the caller's list do not
        /// reach it; the current index is left as it was.
        /// </summary>
        public void SetOptions(List<string> setOptions)
        {
            options.Clear();
            options.AddRange(setOptions);
        }

        public void SetCurrentOption(int index)
        {
            CurrentOptionIndex = index;
        }

        public void Close()
        {
            IsOpen = false;
        }

        public bool TryClose(InputSignal inputSignal)
        {
            if (IsOpen && (inputSignal.InputName == GameInputName.BGeneric || inputSignal.InputName == GameInputName.EscapeScreen))
            {
                Close();
                return true;
            }
            return false;
        }

        public bool ApplyScreenInput(InputSignal inputSignal, EcsComponents comps = null)
        {
            // A trigger toggles the list before anything else, so the same input never also moves
            // the selection.
            if (TryTrigger(inputSignal))
            {
                IsOpen = !IsOpen;
                return true;
            }
            if (!IsOpen || !gameObject.activeInHierarchy)
            {
                return false;
            }
            if (inputSignal.GetDidPressThisFrame(GameInputName.DPadDownGeneric))
            {
                // Clamped to the last option: with 3 options, an index of 2 stays 2; with no
                // options, pressing down sets the index to -1.
                CurrentOptionIndex = System.Math.Min(CurrentOptionIndex + 1, options.Count - 1);
                return true;
            }
            if (inputSignal.GetDidPressThisFrame(GameInputName.DPadUpGeneric))
            {
                CurrentOptionIndex = System.Math.Max(CurrentOptionIndex - 1, 0);
                return true;
            }
            return false;
        }
    }
}
