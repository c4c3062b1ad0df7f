/*
 * A currency price made of a currency type and a long amount. Both are fixed at construction or by
 * Unity serialization. AppendDescription writes them into a StringBuilder that the caller
 * supplies.
 */
using UnityEngine;

namespace LansaLix.Ares
{
    [System.Serializable]
    public sealed class PurchasableDataCurrencyCost : IPurchasable
    {
        [SerializeField]
        private CurrencyType currencyType;
        
        public CurrencyType CurrencyType
        {
            get {return currencyType;}
        }
        
        [SerializeField]
        private long currencyCost;
        
        public long CurrencyCost
        {
            get {return currencyCost;}
        }

        public PurchasableDataCurrencyCost()
        {
        }

        public PurchasableDataCurrencyCost(CurrencyType setCurrencyType, long setCurrencyCost)
        {
            this.currencyType = setCurrencyType;
            this.currencyCost = setCurrencyCost;
        }

        /// <summary>
        /// Appends the enum member name, a colon and a space, then the cost. For a member named X
        /// and a cost of 150 this gives "X: 150". A value with no named member makes Enum.GetName
        /// return null, and Append writes nothing for it.
        /// </summary>
        public void AppendDescription(System.Text.StringBuilder sb)
        {
            sb.Append(System.Enum.GetName(typeof(CurrencyType), currencyType));
            sb.Append(": ");
            sb.Append(currencyCost);
        }
    }
}
