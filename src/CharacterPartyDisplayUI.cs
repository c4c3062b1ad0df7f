/*
 * Renders one party slot, showing either a party member's nameplate, portrait, HP, mana,
 * currencies and tier visuals, or a plus button that a cancel-search control replaces during
 * matchmaking. Initialize must run first: it seeds the HP and mana bars, hands the databases to
 * the preview and both sprite helpers, and starts with the render hidden. Outside callers push
 * values through the setters; some apply at once, while mana and banner only store targets that
 * Update eases toward each frame. The two addressable setters cache the last key so repeated calls
 * don't restart loads, and ApplyScreenInput turns input into the public callbacks.
 */
namespace LansaLix {
  using LansaLix.Ares;
  using LansaLix.EcsEventSystem;
  using LansaLix.ReplaySystem;
  using UnityTime = LansaLix.ReplaySystem.UnityTime;
  using System;
  using TMPro;
  using UnityEngine;
  using UnityEngine.Localization;
  using UnityEngine.Localization.Components;
  using UnityEngine.UI;

  public sealed class CharacterPartyDisplayUI : MonoBehaviour {
    public enum VisualType {
      PartyMember,
      PlusButton
    }

    /// <summary>
    /// Stays InvalidEntity until SetCharacterRender copies the player's entity handle; nothing in
    /// this class resets it.
    /// </summary>
    public EntityHandle EntityHandle { get; private set; } = EntityHandle.InvalidEntity;

    [SerializeField]
    private DifficultyTierVisualData difficultyTierVisualData;
    /// <summary>
    /// Target for the nameplate fade: Update moves the canvas group alpha toward 1 when true and
    /// toward 0 when false.
    /// </summary>
    private bool displayBanner = true;
    /// <summary>
    /// Each helper is cleared and restarted only by its own setter and is polled in Update for its
    /// own Image.
    /// </summary>
    private readonly AddressableSpriteHelper addressableSpriteHelperClassIcon = new();
    private readonly AddressableSpriteHelper addressableSpriteHelperNameplate = new();
    /// <summary>
    /// Held in both last-key fields at start and after an invalid-entity reset, so the next call
    /// with a real or empty key counts as a change.
    /// </summary>
    private const string UnsetAddressableQualifier = "UNSET";
    private string lastAddressableNameplate = UnsetAddressableQualifier;
    private string lastAddressableClass = UnsetAddressableQualifier;

    [Header("Top Level")]

    [SerializeField]
    private GameObject playerContainer;
    [SerializeField]
    private GameUIButton plusButton;
    [SerializeField]
    private GameUIButton cancelSearchButton;
    [SerializeField]
    private GameObject cancelSearchObject;
    [SerializeField]
    private LocalizedString partyButtonTitleLocString;
    [SerializeField]
    private LocalizedString partyButtonDescriptionLocString;
    [SerializeField]
    private Transform partyTooltipPos;
    /// <summary>
    /// Raised by ApplyScreenInput with null-conditional calls, so leaving any of these unset is
    /// allowed.
    /// </summary>
    public Action OnCancelSearchSelected;
    public Action OnFriendsButtonSelected;
    /// <summary>
    /// Receives the localized title, the localized description and the tooltip anchor's world
    /// position.
    /// </summary>
    public Action<string, string, Vector3> OnFriendsButtonHovered;
    public Action OnFriendsButtonUnhovered;

    [Header("Nameplate Area")]
    [SerializeField]
    private Sprite defaultNameplateSprite;
    [SerializeField]
    private Image nameplateImage;
    [SerializeField]
    private CanvasGroup nameplateCanvasGroup;

    [Header("Profile Area")]
    [SerializeField]
    private CharacterPreviewUI characterPreview;
    [SerializeField]
    private GameObject characterFallback;
    [SerializeField]
    private RectTransform characterNameRt;
    [SerializeField]
    private TextMeshProUGUI characterName;
    [SerializeField]
    private Image profileBg;
    [SerializeField]
    private Image profileRimBackground;
    [SerializeField]
    private Image profileRimForeground;
    [SerializeField]
    private Image classIcon;

    [Header("Stats Area")]
    [SerializeField]
    private GameObject inRunStats;
    [SerializeField]
    private GameObject hpManaObject;
    [SerializeField]
    private HpBarUI hpBarUI;
    [SerializeField]
    private Image manaBar;
    [SerializeField]
    private LocalizeStringEvent glyphCurrencyLabelLocEvent;
    [SerializeField]
    private LocalizeStringEvent runCurrencyLabelLocEvent;
    [SerializeField]
    private GameObject leaderContainer;
    [SerializeField]
    private Image turnStatusImage;

    [Header("Rank Area")]
    [SerializeField]
    private UnitLevelRankDisplayUI unitLevelRankDisplayUI;

    public void Initialize(ClientAssetDB setClientAssetDb, EventDB setEventDb, ResourceRegistrySystem.State.IReadonly setResourcesRo, SharedDataLoader.AssetLibrary setAssetLibrary) {
      // Seeds a full 1/1 bar with no shield for both current and predicted values, so the bar
      // shows full before real data arrives.
      hpBarUI.Set(new HpEnergyShield() {
        hp = 1,
        maxHp = 1,
        energyShield = 0,
      },
      new HpEnergyShield() {
        hp = 1,
        maxHp = 1,
        energyShield = 0,
      },
      HpBarUI.Flags.None);

      // Matches the initial nextManaFill of 0, so Update has nothing to animate until SetMana
      // runs.
      manaBar.fillAmount = 0f;

      characterPreview.Initialize(setClientAssetDb, setEventDb, setResourcesRo, setAssetLibrary);
      addressableSpriteHelperNameplate.Initialize(setClientAssetDb, setEventDb);
      addressableSpriteHelperClassIcon.Initialize(setClientAssetDb, setEventDb);

      // Starts with the fallback portrait, hidden HP and mana, and the tier-0 rim visuals.
      SetCharacterRenderVisibility(false);
    }

    private void Update() {
      // Eases by deltaTime*2 of the remaining gap each frame; at 60 fps about 3.3% of the gap
      // closes per frame, and the check stops writes once the value is close enough.
      if (!Mathf.Approximately(manaBar.fillAmount, nextManaFill)) {
        manaBar.fillAmount = Mathf.Lerp(manaBar.fillAmount, nextManaFill, UnityTime.Time.deltaTime * 2f);
      }

      float nextNameplateAlpha = displayBanner ? 1f : 0f;
      if (!Mathf.Approximately(nameplateCanvasGroup.alpha, nextNameplateAlpha)) {
        // Uses a fixed 0.5 factor, not frame time, so the gap halves every frame: 0 to 0.5 to 0.75
        // to 0.875 when fading in.
        nameplateCanvasGroup.alpha = Mathf.Lerp(nameplateCanvasGroup.alpha, nextNameplateAlpha, 0.5f);
      }

      addressableSpriteHelperNameplate.Update(nameplateImage);
      addressableSpriteHelperClassIcon.Update(classIcon);
    }

    public void SetVisualType(VisualType visualType, bool isMatchmakingInProgress) {
      // For both enum values playerContainer is active; the plus button shows only for PlusButton
      // outside matchmaking, and the cancel-search object shows whenever matchmaking is in
      // progress.
      bool isPartyMember = visualType == VisualType.PartyMember;
      bool isPlusbutton = visualType == VisualType.PlusButton;

      playerContainer.SetActive(isPartyMember || isPlusbutton);
      plusButton.gameObject.SetActive((!isPartyMember || isPlusbutton) && !isMatchmakingInProgress);
      cancelSearchObject.SetActive(isMatchmakingInProgress);
    }

    public void SetCharacterName(string setName, bool setIsLeader) {
      // Updating the mesh immediately makes preferredWidth reflect the new name, so the rect can
      // then be sized to fit it while keeping its height.
      characterName.SetText(setName, updateTextMeshPro: true);
      characterNameRt.sizeDelta = new Vector2(characterName.preferredWidth, characterNameRt.sizeDelta.y);
      leaderContainer.SetActive(setIsLeader);
    }

    public void SetInRun(bool isInRun) {
      inRunStats.SetActive(isInRun);
      unitLevelRankDisplayUI.gameObject.SetActive(isInRun);
    }

    public void SetDisplayBanner(bool setDisplayBanner) {
      // Only stores the target; the visible fade happens in Update.
      displayBanner = setDisplayBanner;
    }

    public void SetHpEnergyShield(HpEnergyShield currentHpEnergyShield, HpEnergyShield predictedHpEnergyShield, bool isPlayerTurn, bool isAltHeld) {
      var flags = HpBarUI.Flags.None;
      // Flags combine, so a player turn with Alt held passes IsPlayer | IsAltHeld.
      flags |= isPlayerTurn ? HpBarUI.Flags.IsPlayer : HpBarUI.Flags.None;
      flags |= isAltHeld ? HpBarUI.Flags.IsAltHeld : HpBarUI.Flags.None;
      this.hpBarUI.Set(currentHpEnergyShield, predictedHpEnergyShield, flags);
    }

    public void SetRunCurrency(long val) {
      LocalizationHelper.SetLongVariable(runCurrencyLabelLocEvent, "count", val);
    }

    public void SetGlyphCurrency(long val) {
      LocalizationHelper.SetLongVariable(glyphCurrencyLabelLocEvent, "count", val);
    }

    public void SetLevel(int level, string difficultyLevelGuid) {
      unitLevelRankDisplayUI.Set(level, difficultyLevelGuid);

      // An unknown guid falls back to the first entry; if that is also null, the current colour
      // and rim sprites stay as they were.
      if (!difficultyTierVisualData.TryGetEntryForDifficultyTier(difficultyLevelGuid, out DifficultyTierVisualEntry entry)) {
        entry = difficultyTierVisualData.GetFirstOrDefault();
      }

      if (entry != null) {
        profileBg.color = entry.profileBgColor;
        // Both rim images always share the same sprite.
        profileRimBackground.sprite = profileRimForeground.sprite = entry.profileRimSprite;
      }
    }

    private float nextManaFill = 0f;
    public void SetMana(int mana, int manaPerTurn) {
      // Clamped ratio: 3 of 4 gives 0.75, 6 of 4 gives 1, and manaPerTurn of 0 or less gives 0
      // without dividing.
      nextManaFill = manaPerTurn > 0 ? Mathf.Clamp01((float)mana / manaPerTurn) : 0f;
    }

    public void SetEndedTurn(bool endedTurn) {
      turnStatusImage.gameObject.SetActive(endedTurn);
    }

    public void SetCharacterRender(IPlayerAppearance playerAppearance, VisualEffectsSystem.State.IFxRequest vfxState, WorldState.IReadonly worldStateRo) {
      SetCharacterRenderVisibility(true);
      EntityHandle = playerAppearance.PlayerEntHandle;
      // The preview is cleared before the new appearance is set, so every call starts from an
      // empty preview.
      characterPreview.Clear();
      characterPreview.Set(playerAppearance, vfxState, worldStateRo);
    }

    public void UpdateCharacterRender(VisualEffectsSystem.State.IFxRequest vfxState, WorldState.IReadonly worldStateRo) {
      // Skips the update unless the preview is initialized and its appearance is still in the
      // world per the inventory database.
      if (characterPreview.IsInitialized() && characterPreview.PlayerAppearance.IsInWorld(worldStateRo.GetInventoryDBRo())) {
        characterPreview.UpdateUI(vfxState, worldStateRo);
      }
    }

    public void SetAddressableClass(string setAddressableClass, EntityHandle entHandle) {
      // An invalid entity hides the icon and resets the cache, so a later valid call reloads even
      // the same key.
      if (entHandle.IsInvalid) {
        addressableSpriteHelperClassIcon.Clear();
        classIcon.gameObject.SetActive(false);
        lastAddressableClass = UnsetAddressableQualifier;
        return;
      }

      // An empty key with a valid entity leaves the icon and cache untouched, unlike the
      // nameplate, which falls back to the default sprite.
      if (string.IsNullOrEmpty(setAddressableClass)) {
        return;
      }

      // A new key clears and restarts the load; the same key only reactivates the icon without
      // reloading.
      if (setAddressableClass != lastAddressableClass) {
        addressableSpriteHelperClassIcon.Clear();
        addressableSpriteHelperClassIcon.StartSpriteLoad(entHandle, setAddressableClass);
        classIcon.gameObject.SetActive(true);

        lastAddressableClass = setAddressableClass;
      } else {
        classIcon.gameObject.SetActive(true);
      }
    }

    public void SetAddressableNameplate(string setAddressableNameplate, EntityHandle entHandle) {
      if (entHandle.IsInvalid) {
        addressableSpriteHelperNameplate.Clear();
        nameplateImage.sprite = defaultNameplateSprite;
        lastAddressableNameplate = UnsetAddressableQualifier; // Clear last addressable nameplate, when Nameplate Area gets cleared.
        return;
      }

      // Any key change clears the pending load first; an empty key shows the default sprite
      // instead of loading, and is still cached.
      if (setAddressableNameplate != lastAddressableNameplate) {
        addressableSpriteHelperNameplate.Clear();

        if (string.IsNullOrEmpty(setAddressableNameplate)) {
          nameplateImage.sprite = defaultNameplateSprite;
        } else {
          addressableSpriteHelperNameplate.StartSpriteLoad(entHandle, setAddressableNameplate);
        }

        lastAddressableNameplate = setAddressableNameplate;
      }
    }

    public void SetCharacterRenderVisibility(bool isVisible) {
      hpManaObject.SetActive(isVisible);
      characterPreview.SetVisible(isVisible);
      characterPreview.gameObject.SetActive(isVisible);
      // The fallback is shown exactly when the live render is hidden.
      characterFallback.SetActive(!isVisible);

      // Hiding resets the portrait to the tier-0 entry through the integer lookup; with no such
      // entry, the colours stay unchanged.
      if (!isVisible && difficultyTierVisualData.TryGetEntryForDifficultyTier(0, out DifficultyTierVisualEntry entry)) {
        profileBg.color = entry.profileBgColor;
        profileRimBackground.sprite = profileRimForeground.sprite = entry.profileRimSprite;
      }
    }

    public bool ApplyScreenInput(InputSignal inputSignal) {
      // Checked first: while the cancel-search object is active, D-pad up cancels the search and
      // never reaches the plus-button checks.
      if (cancelSearchButton.TryTrigger(inputSignal) || (cancelSearchObject.activeSelf && inputSignal.InputName == GameInputName.DPadUpGeneric)) {
        OnCancelSearchSelected?.Invoke();
        return true;
      }

      if (plusButton.TryTrigger(inputSignal) || (plusButton.gameObject.activeSelf && inputSignal.InputName == GameInputName.DPadUpGeneric)) {
        OnFriendsButtonSelected?.Invoke();
        return true;
      }
      // Only pointer enter and exit on the plus button raise hover callbacks; other input on it
      // falls through to false.
      if (plusButton.IsGameUIComponent(inputSignal.GameUI)) {
        switch (inputSignal.InputName) {
          case GameInputName.PointerEnter:
            OnFriendsButtonHovered?.Invoke(partyButtonTitleLocString.GetLocalizedString(), partyButtonDescriptionLocString.GetLocalizedString(), partyTooltipPos.transform.position);
            return true;
          case GameInputName.PointerExit:
            OnFriendsButtonUnhovered?.Invoke();
            return true;
        }
      }

      // False means none of the controls here consumed the input.
      return false;
    }
  }
}
