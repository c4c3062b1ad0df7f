/*
 * Weights a rarity with a ticket count, which defaults to one ticket.
 */
using UnityEngine;

namespace LansaLix.Ares
{
    [System.Serializable]
    public sealed class RarityTicketData
    {
        public RarityTicketData()
        {
        }
        
        [SerializeField]
        private RarityType rarity;
        public RarityType RarityType
        {
            get { return rarity; }
        }

        /// <summary>
        /// Stays 1 for the parameterless constructor and for serialized instances that do not
        /// override it. SetTickets and the two-argument constructor accept any int, including zero
        /// or a negative number.
        /// </summary>
        [SerializeField]
        private int tickets = 1;
        public int Tickets
        {
            get { return tickets; }
        }

        public RarityTicketData(RarityType setRarityType, int setTickets)
        {
            this.rarity = setRarityType;
            this.tickets = setTickets;
        }

        public void SetTickets(int setTicketNum)
        {
            this.tickets = setTicketNum;
        }
    }
}
