/*
 * Pairs a player-record variable with a max count. PurchasableData accepts this pairing only when
 * PlayerRecord is non-null.
 */
using LansaLix.SharedDataLoader;
using UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    [System.Serializable]
    public sealed class PurchasablePlayerRecord
    {
        public PlayerRecordVariableData PlayerRecord => playerRecord;

        public int MaxCount => maxCount;

        [SerializeField]
        private PlayerRecordVariableData playerRecord;

        [SerializeField]
        private int maxCount = -1;
    }
}
