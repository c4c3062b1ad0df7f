/*
 * Pairs a player-record variable with a maximum count that defaults to -1; PurchasableData treats
 * it as usable only when the variable is assigned.
 */
using System;
using UnityEngine;

namespace LansaLix.Ares
{
    [Serializable]
    public sealed class PurchasablePlayerRecord
    {
        [SerializeField]
        private PlayerRecordVariableData playerRecord;

        [SerializeField]
        private int maxCount = -1;
        
        public PlayerRecordVariableData PlayerRecord => this.playerRecord;
        public int MaxCount => this.maxCount;
    }
}
