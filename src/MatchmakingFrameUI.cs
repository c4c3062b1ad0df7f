/*
 * Pairs a checkbox with a label and icon whose color and sprite follow the checked state.
 * ApplyScreenInput forwards input to the checkbox, and when it triggers, re-applies Set with the
 * checkbox's new state so the visuals match it.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace LansaLix
{
    public sealed class MatchmakingFrameUI : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI runTypeLabel;
        [SerializeField] private Image runIcon;

        [SerializeField] private Color activeColor = Color.white;
        [SerializeField] private Color inactiveColor = Color.white;
        [SerializeField] private Sprite activeSprite;
        [SerializeField] private Sprite inactiveSprite;
        [SerializeField] private CheckboxUI checkbox;

        public GameUIButton Button => checkbox.Button;
        public bool IsChecked => checkbox.IsChecked;

        public void Set(bool isChecked)
        {
            checkbox.Set(isChecked);
            // Both colors default to white, so the label only changes color when the serialized
            // values differ.
            runTypeLabel.color = isChecked ? activeColor : inactiveColor;
            runIcon.sprite = isChecked ? activeSprite : inactiveSprite;
        }

        public void SetInteractable(bool isInteractable)
        {
            checkbox.SetInteractable(isInteractable);
        }

        public bool ApplyScreenInput(InputSignal inputSignal)
        {
            if (checkbox.TryTrigger(inputSignal))
            {
                // Refresh visual
                Set(IsChecked);
                return true;
            }

            return false;
        }
    }
}
