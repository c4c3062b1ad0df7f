/*
 * Records one set in the player-record manifest: its id, value type, scope and how many variables
 * it holds. A reservation fills a set by taking NumVariablesInSet as the next variable's position
 * and then incrementing it, until IsFull turns true.
 */
using UnityEngine;

namespace LansaLix.Ares
{
    [System.Serializable]
    public sealed class PlayerRecordManifestSetInformation
    {
        [SerializeField]
        private short setId;

        [SerializeField]
        private PlayerRecordVariableDataType setDataType;

        [SerializeField]
        private PlayerRecordVariableScope setScope;

        [SerializeField]
        private int numVariablesInSet;

        public short SetId => setId;
        public PlayerRecordVariableDataType SetDataType => setDataType;
        public PlayerRecordVariableScope SetScope => setScope;

        public int NumVariablesInSet { get => numVariablesInSet; set => EditorOnlySetter.Set(ref numVariablesInSet, value);}
        /// <summary>
        /// Capacity follows the manifest's 64-byte set size: 512 bools, 64 bytes or 16 integers, so
        /// a Bool set with 512 variables is full and one with 511 is not. A data type outside these
        /// three never counts as full.
        /// </summary>
        public bool IsFull
        {
            get
            {
                switch (setDataType)
                {
                    case PlayerRecordVariableDataType.Bool:
                        return numVariablesInSet >= PlayerRecordManifestData.MAX_BOOL_VARIABLES_PER_SET;
                    case PlayerRecordVariableDataType.Byte:
                        return numVariablesInSet >= PlayerRecordManifestData.MAX_BYTE_VARIABLES_PER_SET;
                    case PlayerRecordVariableDataType.Integer:
                        return numVariablesInSet >= PlayerRecordManifestData.MAX_INTEGER_VARIABLES_PER_SET;
                }

                return false;
            }
        }

        public PlayerRecordManifestSetInformation() { 
        }
        /// <summary>
        /// Starts every new set empty, so the first variable added to it gets position 0.
        /// </summary>
        public PlayerRecordManifestSetInformation(short setSetId, PlayerRecordVariableDataType setSetDataType, PlayerRecordVariableScope setSetScope)
        {
            setId = setSetId;
            setDataType = setSetDataType;
            setScope = setSetScope;
            numVariablesInSet = 0;
        }
    }
}
