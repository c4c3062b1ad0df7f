/*
 * Holds the authored settings of one status effect as a serialized asset and hands them out
 * read-only. Name, description, icon and counter-backing values come from the required helperData.
 * The other icon and effect addresses come from Addressables references and become empty strings
 * when unset. Each nested ProcEffect describes one conditional reaction: a trigger type, gating
 * status checks on the attached unit, the source and the context target, a proc chance, per-turn
 * and per-encounter limits, and the actions to run. Some cross-references are direct object
 * references read through Try methods. Others are string ids that are resolved later through an
 * AssetLibrary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Serialization;
using LansaLix.SharedDataLoader;

namespace LansaLix.Ares {
    public sealed class StatusEffectData : BaseData, INameable, IDescribeable {
        /// <summary>
        /// Required. NameKey, DescriptionKey, AssetAddressIcon and UseCounterBacking all
        /// dereference this field without a null check.
        /// </summary>
        [SerializeField]
        [AssertNotNull]
        private HelperData helperData;

        [SerializeField]
        private List<HelperData> additionalHelperDatas = new List<HelperData>();

        [SerializeField]
        private List<ActionTagData> actionTags = new List<ActionTagData>();

        [SerializeField]
        [Tooltip("Prevents notification from displaying when applied")]
        private bool hideNotification;

        /// <summary>
        /// Ids of other status effects, kept as strings rather than references and handed out
        /// unresolved through OverwritesStatuses.
        /// </summary>
        [ScriptableObjectToGuidList("Overwrites Statuses", typeof(StatusEffectData))]
        [SerializeField]
        private List<string> overwritesStatuses = new List<string>();

        /// <summary>
        /// Defaults to PlayerUnit. Any other location makes MergeVisualStacksAcrossInstances report
        /// false whatever mergeVisualStacksAcrossInstances holds.
        /// </summary>
        [SerializeField]
        private VisualizeInUILocation visualizeInUILocation = VisualizeInUILocation.PlayerUnit;

        [SerializeField]
        private AssetReferenceSprite assetAddressClassPassive;

        /// <summary>
        /// Holds a status effect id as a string, empty by default, and is returned as is. Unlike
        /// the ProcEffect id lists, no helper here resolves it.
        /// </summary>
        [SerializeField]
        [ScriptableObjectToGuid("Class Passive Status Effect Numeral Reference", typeof(StatusEffectData))]
        private string classPassiveStatusEffectNumeralReferenceGuid = string.Empty;

        [SerializeField]
        private AssetReferenceSprite assetAddressLarge;

        [SerializeField]
        [Tooltip("Vfx spawned when this status effect is applied")]
        private ComponentReferenceFxStatusEffect assetStatusEffectFX;

        [SerializeField]
        private bool isChanneled;

        [SerializeField]
        private bool hideNumeralWhenOneStackCount;

        /// <summary>
        /// The only flag in this class that defaults to true. Every other bool here starts false.
        /// </summary>
        [SerializeField]
        private bool removeAtEndOfCombat = true;

        /// <summary>
        /// Assets saved under the old field name still load into this field through
        /// FormerlySerializedAs, so removing the attribute would drop those stored values.
        /// </summary>
        [FormerlySerializedAs("allowProcDuringAbilityResolution")]
        [SerializeField]
        private bool allowInstantApplicationDuringAbilities = false;

        /// <summary>
        /// The old serialized name is kept so that existing assets keep their value after the
        /// rename.
        /// </summary>
        [FormerlySerializedAs("isAbilityUpgrade")]
        [SerializeField]
        private bool isRunPersistent;

        [Tooltip("Determines if we create a new instance when adding or if this stacks")]
        [SerializeField]
        private bool createNewInstanceOnAdd;

        [SerializeField]
        [Tooltip("Determines if we create an instance per unit that is adding the status")]
        private bool createNewInstancePerUnit;

        [SerializeField]
        [Tooltip("If true, then we merge visual stacks in UI for some status effects")]
        private bool mergeVisualStacksAcrossInstances;

        /// <summary>
        /// Per the tooltip, 0 means no cap. IsStackable only tests for exactly 1, so 0 and any
        /// value above 1 both count as stackable.
        /// </summary>
        [Tooltip("When greater than 0, defines the maximum number of stacks that are allowed for this status effect.")]
        [SerializeField]
        private int maxStacks;

        [Tooltip("Determines how the stats are adjusted.\nAdditive adds the stat for each stack.\nConstant only adds the stat once no matter how many stacks there are.")]
        [SerializeField]
        private StatAdjustmentMode statAdjustmentMode;

        /// <summary>
        /// Wrapper object built at declaration. StatEntries reads its entries directly.
        /// </summary>
        [SerializeField]
        private StatEntryListData statAdjustments = new StatEntryListData();

        /// <summary>
        /// Renamed field. Old assets load through the former name.
        /// </summary>
        [FormerlySerializedAs("triggerEffects")]
        [SerializeField]
        private List<ProcEffect> procEffects = new List<ProcEffect>();

        /// <summary>
        /// Only exposed here. Nothing in this class applies these updates.
        /// </summary>
        [SerializeField]
        private List<PlayerRecordVariableData> sourceAppliesStacksPlayerRecordUpdates = new List<PlayerRecordVariableData>();

        /// <summary>
        /// The countdown fields below are exposed independently. Nothing here makes the count or
        /// the targeting flags depend on isEffectCountdown.
        /// </summary>
        [SerializeField]
        private bool isEffectCountdown;

        [Tooltip("The number of player abilities required to trigger the countdown status effect")]
        [SerializeField]
        private int effectCountdownCount;

        [SerializeField]
        [Tooltip("If true, the countdown is only decremented if the ability is played by a player in the current targeting")]
        private bool effectCountdownUsesTargeting;

        [Tooltip("If true, will not apply player balance scaling")]
        [SerializeField]
        private bool effectCountdownIgnoresBalanceScaling;

        /// <summary>
        /// Forwarded from helperData, as are DescriptionKey, AssetAddressIcon and
        /// UseCounterBacking.
        /// </summary>
        public string NameKey {
            get { return helperData.NameKey; }
        }

        public bool HideNotification {
            get { return hideNotification; }
        }

        /// <summary>
        /// Joins the type name, the asset name, NameKey and Guid. For example, an asset named Burn
        /// with key k and guid g gives "StatusEffectData-Burn (k g)". Because it goes through
        /// NameKey, it also reads helperData.
        /// </summary>
        public string DebugName {
            get { return $"{typeof(StatusEffectData).Name}-{name} ({NameKey} {Guid})"; }
        }

        public string DescriptionKey {
            get { return helperData.DescriptionKey; }
        }

        public string AssetAddressIcon {
            get { return helperData.AssetAddressIcon; }
        }

        public bool UseCounterBacking {
            get { return helperData.UseCounterBacking; }
        }

        /// <summary>
        /// RuntimeKey is converted with "as string", so an unset reference or a non-string key both
        /// give an empty string, never null.
        /// </summary>
        public string AssetAddressIconClassPassive {
            get { return assetAddressClassPassive?.RuntimeKey as string ?? string.Empty; }
        }

        public string AssetAddressIconLarge {
            get { return assetAddressLarge?.RuntimeKey as string ?? string.Empty; }
        }

        public string ClassPassiveStatusEffectNumeralReferenceGuid {
            get { return classPassiveStatusEffectNumeralReferenceGuid; }
        }

        public HelperData HelperData {
            get { return helperData; }
        }

        /// <summary>
        /// Returns the serialized list instance itself, typed as read-only, not a copy.
        /// </summary>
        public IReadOnlyList<HelperData> GetAdditionalHelperDatas() {
            return additionalHelperDatas;
        }

        public IReadOnlyList<ActionTagData> GetActionTags() {
            return actionTags;
        }

        public bool IsChanneled {
            get { return isChanneled; }
        }

        public bool HideNumeralWhenOneStackCount {
            get { return hideNumeralWhenOneStackCount; }
        }

        public bool IsRunPersistent {
            get { return isRunPersistent; }
        }

        public bool RemoveAtEndOfCombat {
            get { return removeAtEndOfCombat; }
        }

        public bool CreateNewInstanceOnAdd {
            get { return createNewInstanceOnAdd; }
        }

        public bool CreateNewInstancePerUnit {
            get { return createNewInstancePerUnit; }
        }

        /// <summary>
        /// True only when the flag is set and the location is PlayerUnit. For example, the flag set
        /// with any other location returns false.
        /// </summary>
        public bool MergeVisualStacksAcrossInstances {
            get { return visualizeInUILocation == VisualizeInUILocation.PlayerUnit && mergeVisualStacksAcrossInstances; }
        }

        public int MaxStacks {
            get { return maxStacks; }
        }

        /// <summary>
        /// Tests only MaxStacks != 1. For example, 1 gives false, while 0 and 5 give true.
        /// </summary>
        public bool IsStackable {
            get { return MaxStacks != 1; }
        }

        public VisualizeInUILocation GetVisualizeInUILocation() {
            return visualizeInUILocation;
        }

        public StatAdjustmentMode GetStatAdjustmentMode() {
            return statAdjustmentMode;
        }

        /// <summary>
        /// statAdjustments is created at declaration, so this getter does not guard against null.
        /// </summary>
        public IReadOnlyList<StatEntryData> StatEntries {
            get { return statAdjustments.StatEntries; }
        }

        public IReadOnlyList<ProcEffect> ProcEffects {
            get { return procEffects; }
        }

        /// <summary>
        /// Uses AssetGUID of the component reference, not RuntimeKey as the sprite addresses do. An
        /// unset reference yields an empty string.
        /// </summary>
        public string AssetAddressStatusEffectFx {
            get { return assetStatusEffectFX?.AssetGUID ?? string.Empty; }
        }

        public IReadOnlyList<PlayerRecordVariableData> SourceAppliesStacksPlayerRecordUpdates {
            get { return sourceAppliesStacksPlayerRecordUpdates; }
        }

        public int EffectCountdownCount {
            get { return effectCountdownCount; }
        }

        public bool IsEffectCountdown {
            get { return isEffectCountdown; }
        }

        public bool EffectCountdownUsesTargeting {
            get { return effectCountdownUsesTargeting; }
        }

        public bool EffectCountdownIgnoresBalanceScaling {
            get { return effectCountdownIgnoresBalanceScaling; }
        }

        public bool AllowInstantApplicationDuringAbilities {
            get { return allowInstantApplicationDuringAbilities; }
        }

        /// <summary>
        /// Raw ids, to be resolved by the caller.
        /// </summary>
        public IReadOnlyList<string> OverwritesStatuses {
            get { return overwritesStatuses; }
        }

        /// <summary>
        /// One reaction, serialized inline in the owning procEffects list. Positive conditions are
        /// single optional direct references read through Try methods. Negative conditions are
        /// lists of status effect ids handed out as strings.
        /// </summary>
        [Serializable]
        public sealed class ProcEffect {
            /// <summary>
            /// Names 0 as the unlimited value for procLimitPerCombatTurn and
            /// procLimitPerCombatEncounter, which both default to 0.
            /// </summary>
            public const int ProcLimitUnlimited = 0;

            /// <summary>
            /// Renamed field. Data saved as triggerType still loads here.
            /// </summary>
            [FormerlySerializedAs("triggerType")]
            [SerializeField]
            private ProcType procType;

            /// <summary>
            /// Resolved by TryGetParamStatusEffects. GetParamStatusEffectsCount reports the raw id
            /// count, which includes ids that fail to resolve.
            /// </summary>
            [SerializeField]
            [ScriptableObjectToGuidList("Param Status Effects", typeof(StatusEffectData))]
            private List<string> paramStatusEffectDataIds = new List<string>();

            [SerializeField]
            private List<string> paramOnChunkUnlockProcTags = new List<string>();

            /// <summary>
            /// Resolved by TryGetParamBooks, with the same counting rule as the status effect ids.
            /// </summary>
            [SerializeField]
            [ScriptableObjectToGuidList("Param Books", typeof(StageBookData))]
            private List<string> paramBookDataIds = new List<string>();

            [SerializeField]
            private bool skipFirstCombatTurn;

            [SerializeField]
            private bool pauseOnProc;

            [SerializeField]
            [Tooltip("If true, will only proc once regardless of the number of instances. Design should handle resolution in graph accordingly")]
            private bool collapseMultiInstanceActions;

            [SerializeField]
            private int paramInt;

            /// <summary>
            /// A single direct reference, separate from paramStatusEffectDataIds.
            /// TryGetParamStatusEffect checks only this field.
            /// </summary>
            [SerializeField]
            private StatusEffectData paramStatusEffect;

            /// <summary>
            /// Each does-not-have list here pairs with the single has reference that follows it.
            /// The lists are exposed as raw ids, while the references go through their Try methods.
            /// </summary>
            [SerializeField]
            [ScriptableObjectToGuidList("Attached Does Not Have Status Effect", typeof(StatusEffectData))]
            private List<string> attachedDoesNotHaveStatusEffectDataIds = new List<string>();

            [SerializeField]
            private StatusEffectData attachedHasStatusEffect;

            [SerializeField]
            [ScriptableObjectToGuidList("Source Does Not Have Status Effect", typeof(StatusEffectData))]
            private List<string> sourceDoesNotHaveStatusEffectDataIds = new List<string>();

            [SerializeField]
            private StatusEffectData sourceHasStatusEffect;

            [SerializeField]
            [ScriptableObjectToGuidList("Context Target Does Not Have Status Effect", typeof(StatusEffectData))]
            private List<string> contextTargetDoesNotHaveStatusEffectDataIds = new List<string>();

            [SerializeField]
            private StatusEffectData contextTargetHasStatusEffect;

            /// <summary>
            /// Defaults to 100. The value is returned as entered, without clamping to the 0-100
            /// range the tooltip gives.
            /// </summary>
            [SerializeField]
            [Tooltip("A randomized 0-100 chance to fire")]
            private int chanceToProc = 100;

            [SerializeField]
            private List<ActionTagData> actionTags = new List<ActionTagData>();

            [SerializeField]
            private List<ActionData> actionDataList = new List<ActionData>();

            [Localize(isNew: false)]
            [SerializeField]
            private string procFloatingTextOverride = string.Empty;

            [SerializeField]
            private PlayerRecordVariableData trackedPlayerRecord;

            [SerializeField]
            private int procLimitPerCombatTurn;

            [SerializeField]
            private int procLimitPerCombatEncounter;

            [SerializeField]
            [Tooltip("DANGER! Prevents this proc from firing in the combat preview. Using this flag can cause all sorts of downstream effects. Use only as a last resort, and only in the HPUpdateCheckpoint")]
            private bool disallowDuringCombatPreview;

            [SerializeField]
            private List<PlayerRecordVariableData> procEffectPlayerRecordUpdates = new List<PlayerRecordVariableData>();

            public ProcType ProcType {
                get { return procType; }
            }

            public int ParamInt {
                get { return paramInt; }
            }

            public int ProcLimitPerCombatTurn {
                get { return procLimitPerCombatTurn; }
            }

            public int ProcLimitPerCombatEncounter {
                get { return procLimitPerCombatEncounter; }
            }

            public string ProcFloatingTextOverride {
                get { return procFloatingTextOverride; }
            }

            public PlayerRecordVariableData PlayerRecordVariableData {
                get { return trackedPlayerRecord; }
            }

            public IReadOnlyList<PlayerRecordVariableData> ProcEffectPlayerRecordUpdates {
                get { return procEffectPlayerRecordUpdates; }
            }
            
            public bool PauseOnProc {
                get { return pauseOnProc; }
            }

            public bool CollapseMultiInstanceActions {
                get { return collapseMultiInstanceActions; }
            }

            public bool DisallowDuringCombatPreview {
                get { return disallowDuringCombatPreview; }
            }

            /// <summary>
            /// The value is always assigned, so on false it carries the field as it is. The result
            /// comes from a != null check on the field.
            /// </summary>
            public bool TryGetParamStatusEffect(out StatusEffectData value) {
                bool result = (paramStatusEffect != null);
                value = paramStatusEffect;
                return result;
            }

            public int GetParamStatusEffectsCount() {
                return paramStatusEffectDataIds.Count;
            }

            /// <summary>
            /// Clears the caller's list first, then adds each id that resolves, in id order. An id
            /// that does not resolve is skipped and sets the result to false, but the loop
            /// continues, so the list can end up partly filled. For example, three ids with the
            /// second missing give two entries and false. An empty id list returns true and leaves
            /// the list empty.
            /// </summary>
            public bool TryGetParamStatusEffects(List<StatusEffectData> value, AssetLibrary assetLibrary) {
                bool result = true;
                value.Clear();
                foreach (string paramStatusEffectDataId in paramStatusEffectDataIds) {
                    if (assetLibrary.TryGetData(paramStatusEffectDataId, out StatusEffectData statusEffectData)) {
                        value.Add(statusEffectData);
                    }
                    else {
                        result = false;
                    }
                }
                return result;
            }

            public IReadOnlyList<string> GetParamOnChunkUnlockProcTags() {
                return paramOnChunkUnlockProcTags;
            }

            public int GetParamBooksCount() {
                return paramBookDataIds.Count;
            }

            /// <summary>
            /// Same pattern as TryGetParamStatusEffects, applied to StageBookData: clear, add what
            /// resolves, and return false if any id misses.
            /// </summary>
            public bool TryGetParamBooks(List<StageBookData> value, AssetLibrary assetLibrary) {
                bool result = true;
                value.Clear();
                foreach (string paramBookDataId in paramBookDataIds) {
                    if (assetLibrary.TryGetData(paramBookDataId, out StageBookData stageBookData)) {
                        value.Add(stageBookData);
                    }
                    else {
                        result = false;
                    }
                }
                return result;
            }

            /// <summary>
            /// Same shape as TryGetParamStatusEffect. TryGetSourceHasStatusEffect and
            /// TryGetContextTargetHasStatusEffect below follow it too.
            /// </summary>
            public bool TryGetAttachedHasStatusEffect(out StatusEffectData value) {
                bool result = (attachedHasStatusEffect != null);
                value = attachedHasStatusEffect;
                return result;
            }

            public IReadOnlyList<string> AttachedDoesNotHaveStatusEffectDataIds {
                get { return attachedDoesNotHaveStatusEffectDataIds; }
            }

            public bool TryGetSourceHasStatusEffect(out StatusEffectData value) {
                bool result = (sourceHasStatusEffect != null);
                value = sourceHasStatusEffect;
                return result;
            }

            public IReadOnlyList<string> SourceDoesNotHaveStatusEffectDataIds {
                get { return sourceDoesNotHaveStatusEffectDataIds; }
            }

            public bool TryGetContextTargetHasStatusEffect(out StatusEffectData value) {
                bool result = (contextTargetHasStatusEffect != null);
                value = contextTargetHasStatusEffect;
                return result;
            }

            public IReadOnlyList<string> ContextTargetDoesNotHaveStatusEffectDataIds {
                get { return contextTargetDoesNotHaveStatusEffectDataIds; }
            }

            public int ChanceToProc {
                get { return chanceToProc; }
            }

            public IReadOnlyList<ActionTagData> GetActionTags() {
                return actionTags;
            }

            public IReadOnlyList<ActionData> GetActionDataList() {
                return actionDataList;
            }

            public bool SkipFirstCombatTurn {
                get { return skipFirstCombatTurn; }
            }
        }
    }
}
