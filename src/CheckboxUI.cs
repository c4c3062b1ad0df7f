/*
 * Keeps a checked flag and its check-mark object in step: Set writes both, and TryTrigger flips
 * them only when the wrapped game button reports that the input triggered it, returning whether it
 * did.
 */
using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// A game button that toggles a check mark.
    /// </summary>
    public sealed class CheckboxUI : MonoBehaviour
    {
        [SerializeField] private GameUIButton button;
        [SerializeField] private GameObject checkMark;

        public GameUIButton Button => button;
        public bool IsChecked { get; private set; }

        public void Set(bool isChecked)
        {
            IsChecked = isChecked;
            checkMark.SetActive(isChecked);
        }

        public void SetInteractable(bool isInteractable)
        {
            // Only the button's interactability changes here; IsChecked and the check mark keep
            // their state.
            button.Button.interactable = isInteractable;
        }

        /// <summary>
        /// A trigger toggles the check mark.
        /// </summary>
        public bool TryTrigger(InputSignal inputSignal)
        {
            if (!button.TryTrigger(inputSignal))
            {
                return false;
            }
            // Going through Set keeps the check mark's active state matched to the flipped flag,
            // so an unchecked box becomes checked and shows its mark.
            Set(!IsChecked);
            return true;
        }
    }
}
