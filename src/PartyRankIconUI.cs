/*
 * Sets a party rank icon to the sprite mapped to a difficulty tier's guid, leaving the current
 * sprite unchanged when no entry matches.
 */
namespace LansaLix {
  using LansaLix.Ares.SharedSOs;
  using UnityEngine;
  using UnityEngine.UI;

  public sealed class PartyRankIconUI : MonoBehaviour {
    [SerializeField]
    private Image icon;
    [SerializeField]
    private DifficultyTierVisualData difficultyTierVisualData;

    public void Set(DifficultyTierData difficultyTierData) {
      if (difficultyTierVisualData.TryGetEntryForDifficultyTier(difficultyTierData.Guid, out DifficultyTierVisualEntry entry)) {
        icon.sprite = entry.partyIconSprite;
      }
    }
  }
}
