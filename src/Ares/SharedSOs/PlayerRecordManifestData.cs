/*
 * Partitions player-record storage into named reservations, each owning a range of set ids and a
 * list of sets typed by variable data type and scope. TryAddPlayerRecordVariable places a variable
 * by asking TryGetNextAvailableSetAndPosition for the first non-full matching set or a newly
 * opened one, then stamps the set id and slot onto the variable. The manifest searches
 * reservations by case-insensitive name, finds the next free set id, maps a set id back to its
 * scope, and estimates storage in bytes from variable types and set counts. The per-set constants
 * give all three value types the same 64-byte budget per set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LansaLix.SharedDataLoader;
using UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    public sealed class PlayerRecordManifestData : BaseData
    {
        [SerializeField] private List<PlayerRecordManifestSetReservation> reservations = new List<PlayerRecordManifestSetReservation>();

        public IEnumerable<PlayerRecordManifestSetReservation> Reservations => reservations;

        /// <summary>
        /// Each set holds at most 64 bytes of values: 64 × 8 = 512 one-bit bools, 64 one-byte
        /// values, or 16 four-byte integers (16 × 4 = 64).
        /// </summary>
        public const int MAX_BYTES_PER_SET = 64;
        public const int MAX_BOOL_VARIABLES_PER_SET = MAX_BYTES_PER_SET * 8;
        public const int MAX_INTEGER_VARIABLES_PER_SET = 16;
        public const int MAX_BYTE_VARIABLES_PER_SET = 64;
        public const int SETS_PER_RESERVATION = 16;

        public void AddNewReservation(string name)
        {
        }

        /// <summary>
        /// Returns one past the highest MaxSetId across all reservations: with maxima 15 and 31 it
        /// returns 32, and with no reservations it returns 1 because the running maximum starts at
        /// 0.
        /// </summary>
        public short NextAvailableReservation()
        {
            short maxSetId = 0;
            foreach (PlayerRecordManifestSetReservation reservation in reservations)
            {
                maxSetId = reservation.MaxSetId > maxSetId ? reservation.MaxSetId : maxSetId;
            }

            return (short)(maxSetId + 1);
        }

        public bool TryAddVariableToReservation(PlayerRecordVariableData playerRecordVariable, string reservationName)
        {
            Log.Error(LogGroups.Tools, $"Could not find a reservation named {reservationName}. Make a new reservation or reclaim an old one.");
            return false;
        }

        /// <summary>
        /// Compares lowercase forms, so "Quests" matches "quests"; the first match in list order
        /// wins, and name must not be null because ToLower is called on it.
        /// </summary>
        public bool TryGetReservation(string name, out PlayerRecordManifestSetReservation result)
        {
            foreach (PlayerRecordManifestSetReservation reservation in reservations)
            {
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
        /// Uses the same case-insensitive match as TryGetReservation but does not return the
        /// reservation.
        /// </summary>
        public bool ReservationExists(string name)
        {
            foreach (PlayerRecordManifestSetReservation reservation in reservations)
            {
                if (reservation.Name.ToLower() == name.ToLower())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Counts bits for non-deprecated variables across all reservations (bool 1, byte 8,
        /// integer 32) and divides by 8 with integer division: 3 bools, 1 byte and 1 integer give
        /// 43 bits, reported as 5 bytes. Any other data type adds nothing.
        /// </summary>
        public int EstimateActiveVariableBytes()
        {
            int variableSize = 0;
            foreach (PlayerRecordManifestSetReservation rdc in reservations)
            {
                foreach (PlayerRecordVariableData playerRecordVariable in rdc.PlayerRecordVariables)
                {
                    if (!playerRecordVariable.Deprecated)
                    {
                        switch (playerRecordVariable.DataType)
                        {
                            case PlayerRecordVariableDataType.Bool:
                                variableSize += 1;
                                break;
                            case PlayerRecordVariableDataType.Byte:
                                variableSize += 8;
                                break;
                            case PlayerRecordVariableDataType.Integer:
                                variableSize += 32;
                                break;
                        }
                    }
                }
            }

            return variableSize / 8;
        }

        /// <summary>
        /// Same counting as EstimateActiveVariableBytes but for deprecated variables only, so the
        /// two estimates never count the same variable.
        /// </summary>
        public int EstimateObsoleteVariableBytes()
        {
            int variableSize = 0;
            foreach (PlayerRecordManifestSetReservation rdc in reservations)
            {
                foreach (PlayerRecordVariableData playerRecordVariable in rdc.PlayerRecordVariables)
                {
                    if (playerRecordVariable.Deprecated)
                    {
                        switch (playerRecordVariable.DataType)
                        {
                            case PlayerRecordVariableDataType.Bool:
                                variableSize += 1;
                                break;
                            case PlayerRecordVariableDataType.Byte:
                                variableSize += 8;
                                break;
                            case PlayerRecordVariableDataType.Integer:
                                variableSize += 32;
                                break;
                        }
                    }
                }
            }

            return variableSize / 8;
        }

        /// <summary>
        /// Counts every set in every reservation at 10 bytes each; three reservations with 2, 0 and
        /// 4 sets give 60.
        /// </summary>
        public int EstimateOverheadBytes()
        {
            //overhead estimate(10 bytes per set)
            int bytes = 0;
            foreach (PlayerRecordManifestSetReservation rdc in reservations)
            {
                foreach (PlayerRecordManifestSetInformation setInformation in rdc.SetInformation)
                {
                    bytes += 10;
                }
            }

            return bytes;
        }

        /// <summary>
        /// Searches every reservation's sets in order and returns the scope of the first set whose
        /// id matches. An unknown id logs an error and returns Character scope instead of failing.
        /// </summary>
        public PlayerRecordVariableScope ScopeForSet(int setId)
        {
            foreach (PlayerRecordManifestSetReservation rdc in reservations)
            {
                foreach (PlayerRecordManifestSetInformation information in rdc.SetInformation)
                {
                    if (setId == information.SetId)
                    {
                        return information.SetScope;
                    }
                }
            }

            Log.Error(LogGroups.Gameplay, $"Trying to retrieve scope for set {setId} which doesn't exist in the manifest.");
            return PlayerRecordVariableScope.Character; // Default to character scope
        }
        
    }

    /// <summary>
    /// A named block of set ids: setInformation holds the sets opened so far, and
    /// playerRecordVariables holds the variables placed in them.
    /// </summary>
    [System.Serializable]
    public sealed class PlayerRecordManifestSetReservation
    {
        public string Name => name;
        public short MinSetId => minSetId;
        public short MaxSetId => maxSetId;
        public IReadOnlyList<PlayerRecordManifestSetInformation> SetInformation => setInformation;
        public IReadOnlyList<PlayerRecordVariableData> PlayerRecordVariables => playerRecordVariables;

        [SerializeField] private string name = string.Empty;
        [SerializeField] private short minSetId;
        [SerializeField] private short maxSetId;
        [SerializeField] private List<PlayerRecordManifestSetInformation> setInformation = new List<PlayerRecordManifestSetInformation>();
        [SerializeField] private List<PlayerRecordVariableData> playerRecordVariables = new List<PlayerRecordVariableData>();

        public PlayerRecordManifestSetReservation()
        {
        }

        public PlayerRecordManifestSetReservation(string setName, short setMinSetId, short setMaxSetId)
        {
            name = setName;
            minSetId = setMinSetId;
            maxSetId = setMaxSetId;
        }

        /// <summary>
        /// On success, writes the assigned set id and position onto the variable before adding it
        /// to this reservation's list. On failure, the variable and the list are left untouched.
        /// </summary>
        public bool TryAddPlayerRecordVariable(PlayerRecordVariableData playerRecordVariable)
        {
            if (TryGetNextAvailableSetAndPosition(playerRecordVariable, out short setId, out int setPosition))
            {
                playerRecordVariable.SetId = setId;
                playerRecordVariable.SetPosition = setPosition;
                playerRecordVariables.Add(playerRecordVariable);
                return true;
            }

            return false;
        }

        /// <summary>
        /// First reuses any set with the same data type and scope that is not full, taking its
        /// current count as the slot. Otherwise, while fewer than 16 sets exist, it opens a set
        /// whose id is minSetId plus the set count, so with minSetId 32 and three sets the new id
        /// is 35 and the slot is 0. Both paths bump the set's count through its setter. With 16
        /// sets and no room, the outs are 0 and it returns false.
        /// </summary>
        public bool TryGetNextAvailableSetAndPosition(PlayerRecordVariableData playerRecordVariable,
            out short setId, out int setPosition)
        {
            foreach (PlayerRecordManifestSetInformation setInfo in setInformation)
            {
                if (setInfo.SetDataType == playerRecordVariable.DataType && setInfo.SetScope == playerRecordVariable.Scope)
                {
                    if (!setInfo.IsFull)
                    {
                        setId = setInfo.SetId;
                        setPosition = setInfo.NumVariablesInSet;
                        ++setInfo.NumVariablesInSet;
                        return true;
                    }
                }
            }

            if (setInformation.Count < 16)
            {
                PlayerRecordManifestSetInformation newSetInfo =
                    new PlayerRecordManifestSetInformation((short)(this.minSetId + setInformation.Count),
                        playerRecordVariable.DataType, playerRecordVariable.Scope);
                setId = newSetInfo.SetId;
                setPosition = newSetInfo.NumVariablesInSet;
                ++newSetInfo.NumVariablesInSet;
                setInformation.Add(newSetInfo);
                return true;
            }

            setId = 0;
            setPosition = 0;
            return false;
        }

        public void PurgeMissingEntries()
        {
        }
    }

    [System.Serializable]
    public sealed class PlayerRecordManifestSetInformation
    {
        public short SetId => setId;
        public PlayerRecordVariableDataType SetDataType => setDataType;
        public PlayerRecordVariableScope SetScope => setScope;

        /// <summary>
        /// Writes go through EditorOnlySetter.Set, so the count changes only as that helper allows;
        /// TryGetNextAvailableSetAndPosition relies on this setter to advance slots.
        /// </summary>
        public int NumVariablesInSet
        {
            get => numVariablesInSet;
            set => EditorOnlySetter.Set(ref numVariablesInSet, value);
        }

        /// <summary>
        /// True once the count reaches the cap for the set's data type (512 bools, 64 bytes, 16
        /// integers); a set of any other data type never reports full.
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
                    default:
                        return false;
                }
            }
        }
        
        [SerializeField] private short setId;
        [SerializeField] private PlayerRecordVariableDataType setDataType;
        [SerializeField] private PlayerRecordVariableScope setScope;
        [SerializeField] private int numVariablesInSet;

        public PlayerRecordManifestSetInformation()
        {
        }

        /// <summary>
        /// Starts empty, so the first variable placed gets slot 0.
        /// </summary>
        public PlayerRecordManifestSetInformation(short setSetId, PlayerRecordVariableDataType setSetDataType, PlayerRecordVariableScope setSetScope)
        {
            this.setId = setSetId;
            this.setDataType = setSetDataType;
            this.setScope = setSetScope;
            this.numVariablesInSet = 0;
        }
    }
}
