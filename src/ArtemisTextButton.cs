/*
 * Exposes the button's serialized label and its localization event together; TryGetLabel hands
 * both out even when one is unassigned, and returns true only if both are set.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Components;

namespace LansaLix
{
    /// <summary>
    /// A game button with a localized label.
    /// </summary>
    public class ArtemisTextButton : GameUIButton
    {
        [SerializeField] private TextMeshProUGUI label;
        [SerializeField] private LocalizeStringEvent labelLocEvent;

        public bool TryGetLabel(out TextMeshProUGUI outLabel, out LocalizeStringEvent outLocEvent)
        {
            outLabel = label;
            outLocEvent = labelLocEvent;
            return label != null && labelLocEvent != null;
        }
    }
}
