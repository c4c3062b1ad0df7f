/*
 * Holds the values one party member's display needs, with -1 marking numeric fields not yet set,
 * and folds them all into a verification hash. A list extension finds a member's entry by
 * appearance id.
 */
namespace LansaLix {
  using LansaLix.Ares;
  using LansaLix.Ares.SharedSOs;
  using System;
  using System.Collections.Generic;

  public sealed class PartyMemberVisualData : IVerifyHash {
    /// <summary>
    /// Sentinel for level, mana and currency fields; the hash includes it like any other value.
    /// </summary>
    public const int ValueUnset = -1;
    public IPlayerAppearance playerAppearance = PlayerAppearanceNull.Null;
    public EntityHandle entityHandle = EntityHandle.InvalidEntity;
    public string characterName = string.Empty;
    public bool partyLeader;
    /// <summary>
    /// A null value is hashed as the default struct, so null and an all-default value hash alike.
    /// </summary>
    public HpEnergyShield? hpEnergyShield;
    public HpEnergyShield? predictedHpEnergyShield;
    public int currentLevel = ValueUnset;
    public DifficultyTierData difficultyLevelData;
    public int currentMana = ValueUnset;
    public int maxMana = ValueUnset;
    public long currentGlyphCurrency = ValueUnset;
    public long currentRunCurrency = ValueUnset;
    public long currentTrinketCurrency = ValueUnset;
    public bool hasEndedTurn;
    public bool refreshCharacterRender;
    public string addressableNameplate = string.Empty;
    public string addressableClassIcon = string.Empty;

    /// <summary>
    /// Fields are advanced in a fixed order, and changing that order changes every hash. The name
    /// is lowercased, so names differing only in case hash the same.
    /// </summary>
    public int GetVerifyHash(VerifyHash hash) {
      hash.AdvanceStruct(playerAppearance.Id);
      hash.Advance(entityHandle);
      hash.Advance(characterName.ToLowerInvariant());
      hash.Advance(partyLeader);
      hash.AdvanceStruct(hpEnergyShield ?? default);
      hash.AdvanceStruct(predictedHpEnergyShield ?? default);
      hash.Advance(currentLevel);
      // A missing tier hashes as an empty guid.
      hash.Advance(difficultyLevelData?.Guid ?? string.Empty);
      hash.Advance(currentMana);
      hash.Advance(maxMana);
      hash.Advance(currentGlyphCurrency);
      hash.Advance(currentRunCurrency);
      hash.Advance(currentTrinketCurrency);
      hash.Advance(hasEndedTurn);
      hash.Advance(refreshCharacterRender);
      hash.Advance(addressableNameplate);
      hash.Advance(addressableClassIcon);
      return hash.hash;
    }
  }

  public static class PartyMemberVisualDataHelper {
    /// <summary>
    /// Linear scan that returns the first entry with a matching appearance id, or null when none
    /// matches; later duplicates are never returned.
    /// </summary>
    public static PartyMemberVisualData Find(this List<PartyMemberVisualData> list, PlayerAppearanceId playerAppearanceId) {
      foreach (var partyMemberVisualData in list) {
        if (partyMemberVisualData.playerAppearance.Id == playerAppearanceId) {
          return partyMemberVisualData;
        }
      }

      return null;
    }
  }
}
