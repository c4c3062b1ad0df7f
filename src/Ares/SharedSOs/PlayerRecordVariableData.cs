/*
 * Describes one player-record variable as a data asset: its set id and position, value type,
 * lifetime, scope, context, reset rules, query parameters and deprecation flag. Some properties
 * have setters that go through EditorOnlySetter.Set. TimeHorizonRange, Context,
 * KeptWhenPlayerReset, QuestSeasonMismatchClearedByDesigner, QueriedRecordParams and Deprecated
 * have no setter, so code can only read them and their values come from serialized data. Locked is
 * worked out from the set id rather than stored.
 */
using LansaLix.SharedDataLoader;
using UnityEngine;
using UnityEngine.Serialization;

namespace LansaLix.Ares.SharedSOs
{
    public class PlayerRecordVariableData : BaseData, INameable
    {
        public short SetId
        {
            get => setId;
            set => EditorOnlySetter.Set(ref setId, value);
        }

        public int SetPosition
        {
            get => setPosition;
            set => EditorOnlySetter.Set(ref setPosition, value);
        }

        public PlayerRecordVariableDataType DataType
        {
            get => dataType;
            set => EditorOnlySetter.Set(ref dataType, value);
        }

        public PlayerRecordVariableLifetime Lifetime
        {
            get => lifetime;
            set => EditorOnlySetter.Set(ref lifetime, value);
        }

        public int TimeHorizonRange => timeHorizonRange;

        public PlayerRecordVariableScope Scope
        {
            get => scope;
            set => EditorOnlySetter.Set(ref scope, value);
        }

        public PlayerRecordVariableContext Context => context;

        public bool ResetOnSeasonTranstion
        {
            get => resetOnSeasonTransition;
            set => EditorOnlySetter.Set(ref resetOnSeasonTransition, value);
        }

        public bool KeptWhenPlayerReset => keptWhenPlayerReset;

        public bool QuestSeasonMismatchClearedByDesigner => questSeasonMismatchClearedByDesigner;

        public QueriedPlayerRecordVariableParams QueriedRecordParams => queriedRecordParams;

        public bool Deprecated => deprecated;

        /// <summary>
        /// NameKey reads the inherited name member rather than a serialized field of this class.
        /// </summary>
        public string NameKey => name;

        /// <summary>
        /// A record counts as locked once it has a set id. The default setId of 0 gives false,
        /// assigning SetId = 3 makes Locked true, and setting it back to 0 unlocks it again.
        /// </summary>
        public bool Locked => SetId != 0;

        [SerializeField]
        private short setId = 0;

        [SerializeField]
        private int setPosition = 0;

        [SerializeField]
        private PlayerRecordVariableDataType dataType;

        [SerializeField]
        private PlayerRecordVariableLifetime lifetime;

        [SerializeField]
        private int timeHorizonRange;

        [SerializeField]
        private PlayerRecordVariableScope scope;

        [SerializeField]
        private PlayerRecordVariableContext context;

        [SerializeField]
        private bool resetOnSeasonTransition = false;

        [SerializeField]
        [Tooltip("Kept after 'Delete Player' done in settings screen. For example, a lifetime superlative.")]
        private bool keptWhenPlayerReset;

        [SerializeField]
        private bool questSeasonMismatchClearedByDesigner;

        [Header("Queried Record Params")]
        [SerializeField]
        private QueriedPlayerRecordVariableParams queriedRecordParams;

        [SerializeField]
        [FormerlySerializedAs("obsolete")]
        [Tooltip("The player record is no longer relevant to the game, but we want to keep it around.")]
        private bool deprecated;
    }
}
