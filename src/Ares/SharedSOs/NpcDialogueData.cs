/*
 * Holds the setup for one NPC's dialogue: the interactable it belongs to, its ink name, display
 * name, portraits, grammatical gender, display options and chatter data. Portrait sprites are
 * stored as addressable references and exposed as address strings, falling back to an empty string
 * when no reference is set or its key is not a string. An optional player record variable with its
 * own true and false portraits allows an alternate portrait, and HasValidPlayerRecordAssets
 * reports whether all three parts of that setup are present.
 */
using LansaLix.SharedDataLoader;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace LansaLix.Ares.SharedSOs
{
    [LocTable("SoNpcDialogueDataStringTable")]
    public sealed class NpcDialogueData : BaseData
    {
        public enum PortraitMode
        {
            Default,
            PlayerRecordVarTrue,
            PlayerRecordVarFalse,
        }

        [SerializeField]
        private InteractableData interactable;
        /// <summary>
        /// Interactable, InkName and DisplayName have setters, but every write goes through
        /// EditorOnlySetter.Set instead of assigning the field directly.
        /// </summary>
        public InteractableData Interactable { get => interactable; set => EditorOnlySetter.Set(ref interactable, value); }
        [SerializeField]
        private string inkName = string.Empty;
        public string InkName { get => inkName; set => EditorOnlySetter.Set(ref inkName, value); }
        [SerializeField]
        [Localize(false)]
        private string displayName = string.Empty;
        public string DisplayName { get => displayName; set => EditorOnlySetter.Set(ref displayName, value); }

        [SerializeField]
        private AssetReferenceSprite portraitSprite;
        public string PortraitSpriteAddress => portraitSprite?.RuntimeKey as string ?? string.Empty;

        [SerializeField]
        [Tooltip("Optional Player Record Var used to select between alternate NPC portraits")]
        private PlayerRecordVariableData pr_Variable;
        public PlayerRecordVariableData PR_Variable => pr_Variable;
        // guid isn't serialized to the JSON, so pull from variable
        public string PR_Guid => pr_Variable == null ? string.Empty : pr_Variable.Guid;
        
        [SerializeField]
        [Tooltip("Portrait to display when 'Pr_Variable' is TRUE")]
        private AssetReferenceSprite pr_TruePortraitSprite;
        public string PR_TruePortraitSpriteAddress => pr_TruePortraitSprite?.RuntimeKey as string ?? string.Empty;
        
        [SerializeField]
        [Tooltip("Portrait to display when 'Pr_Variable' is FALSE")]
        private AssetReferenceSprite pr_FalsePortraitSprite;
        public string PR_FalsePortraitSpriteAddress => pr_FalsePortraitSprite?.RuntimeKey as string ?? string.Empty;
        
        [SerializeField]
        private GrammaticalGender grammaticalGender;
        public GrammaticalGender GrammaticalGender => grammaticalGender;

        [SerializeField]
        private bool useNarratorDialogueDisplay;
        public bool UseNarratorDialogueDisplay => useNarratorDialogueDisplay;

        // used to keep interest in NPCs dynamic by not displaying a dialogue bubble every time they have none.
        [SerializeField]
        private int chanceForNoDialogueLowPriority;
        public int ChanceForNoDialogueLowPriority => chanceForNoDialogueLowPriority;
        
        /// <summary>
        /// Starts as a new instance, so ChatterData is not null on a freshly created asset.
        /// </summary>
        [SerializeField]
        private NpcChatterData chatterData = new();
        public NpcChatterData ChatterData => chatterData;
        
        [SerializeField]
        private List<NpcChatterData> conditionalChatterData = new();
        public List<NpcChatterData> ConditionalChatterData => conditionalChatterData;
        
        /// <summary>
        /// Requires the variable and both alternate addresses; a set variable with only the true
        /// portrait assigned gives false, since the false portrait address is then empty.
        /// </summary>
        public bool HasValidPlayerRecordAssets()
        {
            return PR_Variable != null 
                && !string.IsNullOrEmpty(PR_TruePortraitSpriteAddress) 
                && !string.IsNullOrEmpty(PR_FalsePortraitSpriteAddress);
        }
    }
}
