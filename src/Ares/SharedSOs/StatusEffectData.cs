/*
 * Holds the authored settings of one status effect as a Unity asset and hands them out through
 * read-only properties and accessors; nothing shown here changes them after load. Name,
 * description, icon and counter backing all come from the required helperData, while the class
 * passive icon, large icon and FX asset resolve to address strings that fall back to string.Empty
 * when unset. Links to other status effects and to books are kept as GUID strings, so callers
 * resolve them through an AssetLibrary when they need them. Each nested ProcEffect describes one
 * triggered behaviour: its trigger type, conditions on the attached unit, the source and the
 * context target, a chance, per-turn and per-encounter limits, and the actions it runs.
 */
using System.Collections.Generic;
using LansaLix.Ares;
using LansaLix.SharedDataLoader;
using LansaLix.Ares.Utilities;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Serialization;

namespace LansaLix.Ares.SharedSOs
{
    public sealed class StatusEffectData : BaseData, INameable, IDescribeable
    {
        /// <summary>
        /// Required: NameKey, DescriptionKey, AssetAddressIcon, UseCounterBacking and DebugName all
        /// dereference this field, so a missing reference throws on the first read of any of them.
        /// </summary>
        [AssertNotNull, SerializeField]
        HelperData helperData;

        [Tooltip("Prevents notification from displaying when applied")]
        [SerializeField]
        bool hideNotification;

        /// <summary>
        /// GUIDs of other StatusEffectData assets, picked in the inspector through the attribute;
        /// OverwritesStatuses returns them unresolved.
        /// </summary>
        [SerializeField, ScriptableObjectToGuidList("Overwrites Statuses", typeof(StatusEffectData))]
        List<string> overwritesStatuses = new List<string>();
        
        /// <summary>
        /// Empty by default and returned as is through
        /// ClassPassiveStatusEffectNumeralReferenceGuid; it is never resolved to an asset here.
        /// </summary>
        [SerializeField, ScriptableObjectToGuid("Class Passive Status Effect Numeral Reference", typeof(StatusEffectData))]
        string classPassiveStatusEffectNumeralReferenceGuid = string.Empty;

        /// <summary>
        /// Defaults to true, so RemoveAtEndOfCombat reports true for a new asset unless the box is
        /// cleared.
        /// </summary>
        [SerializeField] private bool removeAtEndOfCombat = true;

        [SerializeField] VisualizeInUILocation visualizeInUILocation;
        [SerializeField] AssetReferenceSprite assetAddressClassPassive;
        [SerializeField] AssetReferenceSprite assetAddressLarge;
        [Tooltip("Vfx spawned when this status effect is applied")]
        [SerializeField] ComponentReferenceFxStatusEffect assetStatusEffectFX;

        [SerializeField] bool isChanneled;
        [SerializeField] bool hideNumeralWhenOneStackCount;
        /// <summary>
        /// FormerlySerializedAs lets values saved under the old field name load into this one;
        /// removing it would reset existing assets to false.
        /// </summary>
        [FormerlySerializedAs("allowProcDuringAbilityResolution")]
        [SerializeField] bool allowInstantApplicationDuringAbilities;
        
        /// <summary>
        /// Loads values saved under the old field name, so assets authored before the rename keep
        /// their setting.
        /// </summary>
        [FormerlySerializedAs("isAbilityUpgrade")]
        [SerializeField] bool isRunPersistent;
        
        /// <summary>
        /// Read only through CreateNewInstanceOnAdd; the stacking and instancing behaviour itself
        /// is decided by whatever reads it.
        /// </summary>
        [SerializeField,Tooltip("Determines if we create a new instance when adding or if this stacks")] bool createNewInstanceOnAdd;
        [Tooltip("Determines if we create an instance per unit that is adding the status")]
        [SerializeField] bool createNewInstancePerUnit;
        
        [SerializeField,Tooltip("If true, then we merge visual stacks in UI for some status effects")]
        bool mergeVisualStacksAcrossInstances;
        
        /// <summary>
        /// Defaults to 0. IsStackable compares against exactly 1, so 0, 5 and any negative value
        /// all count as stackable and only 1 does not.
        /// </summary>
        [SerializeField,Tooltip("When greater than 0, defines the maximum number of stacks that are allowed for this status effect.")]
        int maxStacks;
        [SerializeField,Tooltip("Determines how the stats are adjusted.\nAdditive adds the stat for each stack.\n" +
                                "Constant only adds the stat once no matter how many stacks there are.")]
        StatAdjustmentMode statAdjustmentMode;

        /// <summary>
        /// Wrapper object whose StatEntries list is passed straight through by the StatEntries
        /// property.
        /// </summary>
        [SerializeField] private StatEntryListData statAdjustments = new StatEntryListData();
        /// <summary>
        /// Old field name kept so proc lists authored before the rename still load.
        /// </summary>
        [SerializeField, FormerlySerializedAs("triggerEffects")]
        List<ProcEffect> procEffects = new List<ProcEffect>();
        [SerializeField] List<PlayerRecordVariableData> sourceAppliesStacksPlayerRecordUpdates = new List<PlayerRecordVariableData>();

        /// <summary>
        /// The countdown settings below are returned unchanged by their properties; no check here
        /// ties them to isEffectCountdown being true.
        /// </summary>
        [SerializeField] bool isEffectCountdown;
        [SerializeField, Tooltip("The number of player abilities required to trigger the countdown status effect")] int effectCountdownCount;
        [Tooltip("If true, the countdown is only decremented if the ability is played by a player in the current targeting")]
        [SerializeField] bool effectCountdownUsesTargeting;
        [Tooltip("If true, will not apply player balance scaling")]
        [SerializeField] bool effectCountdownIgnoresBalanceScaling;
        [SerializeField] List<HelperData> additionalHelperDatas = new List<HelperData>();
        [SerializeField] List<ActionTagData> actionTags = new List<ActionTagData>();
        public string NameKey => helperData.NameKey;
        public bool HideNotification => hideNotification;

        /// <summary>
        /// Reads NameKey, so it needs helperData set; the result has the form
        /// "StatusEffectData-&lt;asset name&gt; (&lt;name key&gt; &lt;guid&gt;)".
        /// </summary>
        public string DebugName => "StatusEffectData-" + this.name + " ("+NameKey + " " + Guid+")";
        public string DescriptionKey => helperData.DescriptionKey;
        public string AssetAddressIcon => helperData.AssetAddressIcon;
        public bool  UseCounterBacking => helperData.UseCounterBacking;
        
        /// <summary>
        /// RuntimeKey is an object: `as string` gives null for a non-string key, and both that and
        /// a null reference end as string.Empty.
        /// </summary>
        public string AssetAddressIconClassPassive => assetAddressClassPassive?.RuntimeKey as string ?? string.Empty;
        public string AssetAddressIconLarge => assetAddressLarge?.RuntimeKey as string ?? string.Empty;
        public string ClassPassiveStatusEffectNumeralReferenceGuid => classPassiveStatusEffectNumeralReferenceGuid;

        public HelperData HelperData => helperData;

        /// <summary>
        /// Returns the serialized list itself under a read-only type, not a copy.
        /// </summary>
        public IReadOnlyList<HelperData> GetAdditionalHelperDatas()
        {
            return additionalHelperDatas;
        }

        public IReadOnlyList<ActionTagData> GetActionTags()
        {
            return actionTags;
        }
        
        public bool IsChanneled => isChanneled;
        public bool HideNumeralWhenOneStackCount => hideNumeralWhenOneStackCount;

        public bool IsRunPersistent => isRunPersistent;

        public bool RemoveAtEndOfCombat => removeAtEndOfCombat;
        public bool CreateNewInstanceOnAdd => createNewInstanceOnAdd;
        public bool CreateNewInstancePerUnit => createNewInstancePerUnit;
        /// <summary>
        /// Merging only takes effect when the effect is shown on the player unit; with any other
        /// location the flag is ignored and this returns false.
        /// </summary>
        public bool MergeVisualStacksAcrossInstances => visualizeInUILocation == VisualizeInUILocation.PlayerUnit && mergeVisualStacksAcrossInstances;
        
        public int MaxStacks => maxStacks;

        /// <summary>
        /// Only a MaxStacks of exactly 1 makes this false; with the default of 0 the effect reports
        /// itself as stackable.
        /// </summary>
        public bool IsStackable => MaxStacks != 1;

        public VisualizeInUILocation GetVisualizeInUILocation()
        {
            return visualizeInUILocation;
        }

        public StatAdjustmentMode GetStatAdjustmentMode()
        {
            return statAdjustmentMode;
        }
        
        public IReadOnlyList<StatEntryData> StatEntries => statAdjustments.StatEntries;
        
        public IReadOnlyList<ProcEffect> ProcEffects => procEffects;

        /// <summary>
        /// Uses AssetGUID rather than RuntimeKey; an unset reference gives string.Empty.
        /// </summary>
        public string AssetAddressStatusEffectFx => assetStatusEffectFX?.AssetGUID ?? string.Empty;

        public IReadOnlyList<PlayerRecordVariableData> SourceAppliesStacksPlayerRecordUpdates => sourceAppliesStacksPlayerRecordUpdates;

        public int EffectCountdownCount => effectCountdownCount;

        public bool IsEffectCountdown => isEffectCountdown;

        public bool EffectCountdownUsesTargeting => effectCountdownUsesTargeting;

        public bool EffectCountdownIgnoresBalanceScaling => effectCountdownIgnoresBalanceScaling;

        public bool AllowInstantApplicationDuringAbilities => allowInstantApplicationDuringAbilities;

        /// <summary>
        /// Raw GUID strings; callers must look them up to get the StatusEffectData assets.
        /// </summary>
        public IReadOnlyList<string> OverwritesStatuses => overwritesStatuses;

        /// <summary>
        /// One serializable entry in procEffects, stored inline in the owning asset rather than as
        /// its own asset.
        /// </summary>
        [System.Serializable]
        public sealed class ProcEffect
        {
            /// <summary>
            /// The two proc limit fields default to 0, which equals this constant, so an untouched
            /// limit matches it.
            /// </summary>
            public const int ProcLimitUnlimited = 0;
            [SerializeField, FormerlySerializedAs("triggerType")]
            ProcType procType;
            [SerializeField, ScriptableObjectToGuidList("Param Status Effects", typeof(StatusEffectData))]
            List<string> paramStatusEffectDataIds = new List<string>();
            [SerializeField] List<string> paramOnChunkUnlockProcTags = new List<string>();
            [SerializeField, ScriptableObjectToGuidList("Param Books", typeof(StageBookData))]
            List<string> paramBookDataIds = new List<string>();
            [SerializeField, ScriptableObjectToGuidList("Attached Does Not Have Status Effect", typeof(StatusEffectData))]
            List<string> attachedDoesNotHaveStatusEffectDataIds = new List<string>();
            [SerializeField, ScriptableObjectToGuidList("Source Does Not Have Status Effect", typeof(StatusEffectData))]
            List<string> sourceDoesNotHaveStatusEffectDataIds = new List<string>();
            [SerializeField, ScriptableObjectToGuidList("Context Target Does Not Have Status Effect", typeof(StatusEffectData))]
            List<string> contextTargetDoesNotHaveStatusEffectDataIds = new List<string>();
            /// <summary>
            /// Defaults to 100; the 0 to 100 range in the tooltip is not clamped or checked here.
            /// </summary>
            [Tooltip("A randomized 0-100 chance to fire")]
            [SerializeField] int chanceToProc = 100;
            [SerializeField] bool skipFirstCombatTurn;
            [SerializeField] bool pauseOnProc;
            [Tooltip("If true, will only proc once regardless of the number of instances. Design should handle resolution in graph accordingly")]
            [SerializeField] bool collapseMultiInstanceActions;
            [SerializeField] List<ActionTagData> actionTags = new List<ActionTagData>();
            [SerializeField] List<ActionData> actionDataList = new List<ActionData>();
            [SerializeField] int paramInt;
            [SerializeField] StatusEffectData paramStatusEffect;
            [SerializeField] StatusEffectData attachedHasStatusEffect;
            [SerializeField] StatusEffectData sourceHasStatusEffect;
            [SerializeField] StatusEffectData contextTargetHasStatusEffect;
            /// <summary>
            /// Localized text, empty by default; ProcFloatingTextOverride returns it unchanged,
            /// including when empty.
            /// </summary>
            [SerializeField] [Localize] string procFloatingTextOverride = string.Empty;
            [SerializeField] PlayerRecordVariableData trackedPlayerRecord;
            [SerializeField] List<PlayerRecordVariableData> procEffectPlayerRecordUpdates = new List<PlayerRecordVariableData>();
            [SerializeField] int procLimitPerCombatTurn;
            [SerializeField] int procLimitPerCombatEncounter;
            /// <summary>
            /// Returned through DisallowDuringCombatPreview; the preview check itself happens
            /// wherever that flag is read.
            /// </summary>
            [Tooltip("DANGER! Prevents this proc from firing in the combat preview. Using this flag can cause all sorts of downstream effects. " +
                     "Use only as a last resort, and only in the HPUpdateCheckpoint")]
            [SerializeField] bool disallowDuringCombatPreview;

            public ProcType ProcType => procType;
            public int ParamInt => paramInt;

            public int ProcLimitPerCombatTurn => procLimitPerCombatTurn;
            public int ProcLimitPerCombatEncounter => procLimitPerCombatEncounter;
            public string ProcFloatingTextOverride => procFloatingTextOverride;

            public PlayerRecordVariableData PlayerRecordVariableData => trackedPlayerRecord;
            
            public IReadOnlyList<PlayerRecordVariableData> ProcEffectPlayerRecordUpdates => procEffectPlayerRecordUpdates;

            public bool PauseOnProc => pauseOnProc;
            
            public bool CollapseMultiInstanceActions => collapseMultiInstanceActions;

            public bool DisallowDuringCombatPreview => disallowDuringCombatPreview;

            /// <summary>
            /// Always copies the field into value; a false result means no parameter effect is set.
            /// </summary>
            public bool TryGetParamStatusEffect(out StatusEffectData value)
            {
                value = paramStatusEffect;
                // Unity's overloaded != also treats a missing or destroyed asset reference as
                // null, so such a reference returns false.
                return paramStatusEffect != null;
            }
            
            /// <summary>
            /// Counts configured GUIDs, not resolved assets, so it can exceed the list filled by
            /// TryGetParamStatusEffects when a lookup fails.
            /// </summary>
            public int GetParamStatusEffectsCount()
            {
                return paramStatusEffectDataIds.Count;
            }
            
            
            /// <summary>
            /// Clears the caller's list, then resolves each GUID in order; unresolved ones are
            /// skipped and turn the result false. With GUIDs A, B, C and B missing, the list ends
            /// as [A, C] and the call returns false. An empty ID list returns true with an empty
            /// list.
            /// </summary>
            public bool TryGetParamStatusEffects(List<StatusEffectData> value, AssetLibrary assetLibrary)
            {
                bool success = true;
                value.Clear();
                foreach (string id in paramStatusEffectDataIds)
                {
                    StatusEffectData item;
                    if (assetLibrary.TryGetData<StatusEffectData>(id, out item))
                    {
                        value.Add(item);
                    }
                    else
                    {
                        success = false;
                    }
                }

                return success;
            }

            public IReadOnlyList<string> GetParamOnChunkUnlockProcTags()
            {
                return paramOnChunkUnlockProcTags;
            }
            
            public int GetParamBooksCount()
            {
                return paramBookDataIds.Count;
            }
            
            /// <summary>
            /// Same pattern as TryGetParamStatusEffects: the list is cleared, filled with every
            /// book that resolves, and the result is false if any GUID failed, so a false result
            /// can still leave a partial list.
            /// </summary>
            public bool TryGetParamBooks(List<StageBookData> value, AssetLibrary assetLibrary)
            {
                bool success = true;
                value.Clear();
                foreach (string id in paramBookDataIds)
                {
                    StageBookData item;
                    if (assetLibrary.TryGetData<StageBookData>(id, out item))
                    {
                        value.Add(item);
                    }
                    else
                    {
                        success = false;
                    }
                }

                return success;
            }

            /// <summary>
            /// Copies the field and returns whether it is set; a false result means no "attached
            /// has" condition is configured.
            /// </summary>
            public bool TryGetAttachedHasStatusEffect(out StatusEffectData value)
            {
                value = attachedHasStatusEffect;
                return attachedHasStatusEffect != null;
            }

            /// <summary>
            /// Unresolved GUIDs; an empty list means no "attached does not have" condition.
            /// </summary>
            public IReadOnlyList<string> AttachedDoesNotHaveStatusEffectDataIds => attachedDoesNotHaveStatusEffectDataIds;
            
            /// <summary>
            /// Same pattern for the source unit's required status effect.
            /// </summary>
            public bool TryGetSourceHasStatusEffect(out StatusEffectData value)
            {
                value = sourceHasStatusEffect;
                return sourceHasStatusEffect != null;
            }
            
            public IReadOnlyList<string> SourceDoesNotHaveStatusEffectDataIds => sourceDoesNotHaveStatusEffectDataIds;

            /// <summary>
            /// Same pattern for the context target's required status effect.
            /// </summary>
            public bool TryGetContextTargetHasStatusEffect(out StatusEffectData value)
            {
                value = contextTargetHasStatusEffect;
                return contextTargetHasStatusEffect != null;
            }
            
            public IReadOnlyList<string> ContextTargetDoesNotHaveStatusEffectDataIds => contextTargetDoesNotHaveStatusEffectDataIds;
            
            public int ChanceToProc => chanceToProc;

            public IReadOnlyList<ActionTagData> GetActionTags()
            {
                return actionTags;
            }

            public IReadOnlyList<ActionData> GetActionDataList()
            {
                return actionDataList;
            }

            public bool SkipFirstCombatTurn => skipFirstCombatTurn;
        }
    }
}
