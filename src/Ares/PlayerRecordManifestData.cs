using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace LansaLix.Ares
{
    /// <summary>
    /// Layout of persistent player record variables. Named reservations each own a range of set
    /// ids, and every set packs one data type into 64 bytes.
    /// </summary>
    public sealed class PlayerRecordManifestData : BaseData
    {
        public const int MAX_BYTES_PER_SET = 64;                                                                //totals to 512 bits
        public const int MAX_BOOL_VARIABLES_PER_SET = MAX_BYTES_PER_SET * 8;
        /// <summary>
        /// 64 / 4 = 16 integers per set; byte sets hold 64 and bool sets hold 512.
        /// </summary>
        public const int MAX_INTEGER_VARIABLES_PER_SET = MAX_BYTES_PER_SET / sizeof(int);
        public const int MAX_BYTE_VARIABLES_PER_SET = MAX_BYTES_PER_SET / sizeof(byte);
        public const int SETS_PER_RESERVATION = 16;                                                             //total number of sets per resevation with the highest resolution (bool). 16 * 64 * 8 == 8192 variables per reservation

        [SerializeField]
        private List<PlayerRecordManifestSetReservation> reservations = new List<PlayerRecordManifestSetReservation>();

        public IEnumerable<PlayerRecordManifestSetReservation> Reservations => reservations;

        public void AddNewReservation(string name)
        {
           
        }

        /// <summary>
        /// A simple method to get the next available max set id from reservations. Used to generate new sets of IDs based on unclaimable IDS.
        /// </summary>
        /// <returns></returns>
        public short NextAvailableReservation()
        {
            // With no reservations this starts at 0 and returns 1, so set id 0 is never handed
            // out; PlayerRecordVariableData.Locked depends on that.
            short maxID = 0;
            foreach (var item in reservations)
            {
                // Looks only at MaxSetId, so ranges sitting below the current maximum are never
                // reused.
                maxID =  item.MaxSetId > maxID ? item.MaxSetId : maxID;
            }

            //take the next available max set ID
            return (short)(maxID + 1);
        }
        public bool TryAddVariableToReservation(PlayerRecordVariableData playerRecordVariable, string reservationName)
        {
            Log.Error(LogGroups.Tools, "Could not find a reservation named " + reservationName + ". Make a new reservation or reclaim an old one.");
            return false;
        }

        /// <summary>
        /// Attempt to get a reservation within the manifest. Same logic as above.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool TryGetReservation(string name, out PlayerRecordManifestSetReservation result)
        {
            foreach (var reservation in reservations)
            {
                // Names compare without regard to case, so "Quest" and "quest" count as the same
                // reservation. A null name throws.
                if (reservation.Name.ToLower() == name.ToLower())
                {
                    result = reservation;
                    return true;
                }
            }

            result = null;
            return false;
        }

        /// <summary>
        /// Simple check to see if a reservation name already exists.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool ReservationExists(string name)
        {
            foreach (var reservation in reservations)
            {
                if(reservation.Name.ToLower() == name.ToLower())
                {
                    return true;
                }
            }
            
            return false;
        }

        /// <summary>
        /// Counts only non-deprecated variables at their packed bit width, summed across all
        /// reservations.
        /// </summary>
        public int EstimateActiveVariableBytes()
        {
            int bits = 0;
            foreach (var reservation in reservations)
            {
                foreach (var variable in reservation.PlayerRecordVariables)
                {
                    if (variable.Deprecated)
                    {
                        continue;
                    }

                    switch (variable.DataType)
                    {
                        case PlayerRecordVariableDataType.Bool:
                            bits += 1;
                            break;
                        case PlayerRecordVariableDataType.Byte:
                           bits += sizeof(byte) * 8;
                            break;
                        case PlayerRecordVariableDataType.Integer:
                            bits += sizeof(int) * 8;
                            break;
                    }
                }
            }

            // Integer division drops leftover bits: 9 bools give 9 bits, which reports 1 byte.
            return bits / 8;
        }

        public int EstimateObsoleteVariableBytes()
        {
            int bits = 0;
            foreach (var reservation in reservations)
            {
                foreach (var variable in reservation.PlayerRecordVariables)
                {
                    if (!variable.Deprecated)
                    {
                        continue;
                    }

                    switch (variable.DataType)
                    {
                        case PlayerRecordVariableDataType.Bool:
                            bits += 1;
                            break;
                        case PlayerRecordVariableDataType.Byte:
                            bits += sizeof(byte) * 8;
                            break;
                        case PlayerRecordVariableDataType.Integer:
                            bits += sizeof(int) * 8;
                            break;
                    }
                }
            }

            return bits / 8;
        }

        /// <summary>
        /// Adds a flat 10 bytes per allocated set, whether or not the set holds any variables.
        /// </summary>
        public int EstimateOverheadBytes()
        {
            int bytes = 0;
            foreach (var reservation in reservations)
            {
                foreach (var set in reservation.SetInformation)
                {
                    //This is an estimate over the set last proto. It can vary in size with property value lengths, so this is just intended for estimation and not
                    //absolutely precise. 
                    //Current overhead:
                    //short overhead of 2 on sid (field id, length).
                    //short overhead of 2 on Bid (field id, length).
                    //int overhead of 2 on setPosition (field id, value)
                    //int overhead of 2 on dataType (field id, value)
                    //short overhead of 2 on scope (field id, value)
                    //for the repeated set overhead, or each repeated value.
                    //10
                    bytes += 10;
                }
            }

            return bytes;
        }

        /// <summary>
        /// A convenience method to grab the scope of a set when trying to get a transaction.
        /// </summary>
        /// <param name="setId"></param>
        /// <returns></returns>
        public PlayerRecordVariableScope ScopeForSet(int setId)
        {
            // Returns the first set with this id; ids are expected to be unique across all
            // reservations.
            foreach (var reservation in reservations)
            {
                foreach (var record in reservation.SetInformation)
                {
                    if (setId == record.SetId)
                    {
                        return record.SetScope;
                    }
                }
            }

            Log.Error(LogGroups.Gameplay, $"Trying to retrieve scope for set {setId} which doesn't exist in the manifest.");

            // An unknown set falls back to Character scope after logging, and callers carry on
            // with that scope.
            return PlayerRecordVariableScope.Character;
        }
    }
}
