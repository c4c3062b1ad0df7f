/*
 * Defines one player-record variable: where it is stored (a set id and a position within that
 * set), its value type, lifetime, scope and context, plus flags for resets, deprecation and
 * queried parameters. A manifest reservation assigns the set id and position when the variable is
 * added, and the manifest counts deprecated variables separately when estimating storage.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace LansaLix.Ares
{
    public class PlayerRecordVariableData : BaseData, INameable
    {
        [SerializeField]
        private short setId = 0;
        public short SetId
        {
            get => setId;
            set => EditorOnlySetter.Set(ref setId, value); //we should only use this in the Tools setter
        }

        /// <summary>
        /// A reservation takes this from the set's variable count at the moment of adding, so the
        /// first variable in a set gets 0.
        /// </summary>
        [SerializeField]
        private int setPosition = 0;
        public int SetPosition
        {
            get => setPosition;
            set => EditorOnlySetter.Set(ref setPosition, value); //we should only use this in the Tools setter
        }

        [SerializeField]
        private PlayerRecordVariableDataType dataType = PlayerRecordVariableDataType.Bool;
        public PlayerRecordVariableDataType DataType
        {
            get => dataType;
            set => EditorOnlySetter.Set(ref dataType, value); //we should only use this in the Tools setter
        }

        [SerializeField]
        private PlayerRecordVariableLifetime lifetime = PlayerRecordVariableLifetime.Indefinite;
        public PlayerRecordVariableLifetime Lifetime
        {
            get => lifetime;
            set => EditorOnlySetter.Set(ref lifetime, value); //we should only use this in the Tools setter
        }

        /// <summary>
        /// Has no setter, so this value changes only through serialized data.
        /// </summary>
        [SerializeField]
        private int timeHorizonRange;
        public int TimeHorizonRange
        {
            get
            {
                return timeHorizonRange;
            }
        }

        [SerializeField]
        private PlayerRecordVariableScope scope = PlayerRecordVariableScope.Character;
        public PlayerRecordVariableScope Scope
        {
            get => scope;
            set => EditorOnlySetter.Set(ref scope, value); //we should only use this in the setter function  
        }

        [SerializeField]
        private PlayerRecordVariableContext context = PlayerRecordVariableContext.DefaultSave;
        public PlayerRecordVariableContext Context => context;

        [SerializeField]
        private bool resetOnSeasonTransition = false;
        public bool ResetOnSeasonTranstion
        {
            get => resetOnSeasonTransition;
            set => EditorOnlySetter.Set(ref resetOnSeasonTransition, value); //we should only use this in the setter function  
        }

        [SerializeField]
        [Tooltip("Kept after 'Delete Player' done in settings screen. For example, a lifetime superlative.")]
        private bool keptWhenPlayerReset = false;
        public bool KeptWhenPlayerReset => keptWhenPlayerReset;

        [SerializeField]
        private bool questSeasonMismatchClearedByDesigner = false;
        public bool QuestSeasonMismatchClearedByDesigner => questSeasonMismatchClearedByDesigner;

        [Header("Queried Record Params")]
        [SerializeField]
        private QueriedPlayerRecordVariableParams queriedRecordParams;
        public QueriedPlayerRecordVariableParams QueriedRecordParams => queriedRecordParams;

        /// <summary>
        /// FormerlySerializedAs lets assets saved under the old field name obsolete load into this
        /// field.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("obsolete")]
        [Tooltip("The player record is no longer relevant to the game, but we want to keep it around.")]
        private bool deprecated = false;
        public bool Deprecated => deprecated;


        /// <summary>
        /// Returns the object's own name, not a separate localization field.
        /// </summary>
        public string NameKey => name;

        /// <summary>
        /// Any nonzero SetId counts as locked, and the default 0 as unlocked.
        /// </summary>
        public bool Locked => SetId != 0;
    }	
}
