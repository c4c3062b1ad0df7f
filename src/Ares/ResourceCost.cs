/*
 * Describes a cost as a resource type and an integer amount. It also holds an optional stat
 * reference that is read only through TryGetCostReducingStat.
 */
using UnityEngine;
using LansaLix.Ares.SharedSOs;

namespace LansaLix.Ares
{
    [System.Serializable]
    public sealed class ResourceCost
    {
        /// <summary>
        /// Defaults to ResourceType.NONE, which the parameterless constructor keeps. amount
        /// defaults to 0 unless the two-argument constructor sets it.
        /// </summary>
        [SerializeField]
        private ResourceType type = ResourceType.NONE;
        
        public ResourceType ResourceType
        {
            get { return type; }
        }

        [SerializeField]
        private int amount;
        
        public int Amount
        {
            get { return amount; }
        }
        
        [SerializeField]
        private StatData costReducingStat;
        
        /// <summary>
        /// Returns false with a null out value when no stat is assigned, otherwise true with the
        /// stat. No constructor sets this field, so only serialized data supplies it.
        /// </summary>
        public bool TryGetCostReducingStat(out StatData value)
        {
            value = null;
            bool result = false;
            if (costReducingStat != null)
            {
                value = costReducingStat;
                result = true;
            }

            return result;
        }

        public ResourceCost()
        {
        }

        public ResourceCost(ResourceType type)
        {
            this.type = type;
        }
        
        public ResourceCost(ResourceType type, int amount)
        {
            this.type = type;
            this.amount = amount;
        }
    }
}
