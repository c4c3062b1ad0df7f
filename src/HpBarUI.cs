using System;
using LansaLix.Ares;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LansaLix
{
    /// <summary>
    /// A health bar with its energy shield; on the player's turn it also shows the health
    /// predicted after the planned actions, and with alt held the numbers.
    /// </summary>
    public sealed class HpBarUI : MonoBehaviour
    {
        [Flags]
        public enum Flags
        {
            None = 0,
            IsPlayer = 1,
            IsAltHeld = 2,
        }

        [SerializeField] private Image hpFill;
        [SerializeField] private Image predictedHpFill;
        [SerializeField] private Image energyShieldFill;
        [SerializeField] private TextMeshProUGUI hpLabel;

        public void Set(HpEnergyShield current, HpEnergyShield predicted, Flags flags)
        {
            hpFill.fillAmount = Fill(current.hp, current.maxHp);
            energyShieldFill.fillAmount = Fill(current.energyShield, current.maxHp);
            predictedHpFill.gameObject.SetActive((flags & Flags.IsPlayer) != 0);
            predictedHpFill.fillAmount = Fill(predicted.hp, predicted.maxHp);
            hpLabel.gameObject.SetActive((flags & Flags.IsAltHeld) != 0);
            hpLabel.SetText($"{current.hp}/{current.maxHp}");
        }

        private static float Fill(int value, int max)
        {
            return max > 0 ? Mathf.Clamp01((float)value / max) : 0f;
        }
    }
}
