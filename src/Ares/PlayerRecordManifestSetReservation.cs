using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LansaLix.Ares
{
    /// <summary>
    /// Named block of up to SETS_PER_RESERVATION set ids starting at minSetId, together with the
    /// variables assigned to them.
    /// </summary>
    [System.Serializable]
    public sealed class PlayerRecordManifestSetReservation
    {
        [SerializeField]
        private string name = string.Empty;
        [SerializeField]
        private short minSetId;
        [SerializeField]
        private short maxSetId;
        [SerializeField]
        private List<PlayerRecordManifestSetInformation> setInformation = new List<PlayerRecordManifestSetInformation>();
        [SerializeField]
        private List<PlayerRecordVariableData> playerRecordVariables = new List<PlayerRecordVariableData>();

        public string Name => name;
        public short MinSetId => minSetId;
        public short MaxSetId => maxSetId;
        public IReadOnlyList<PlayerRecordManifestSetInformation> SetInformation => setInformation;
        public IReadOnlyList<PlayerRecordVariableData> PlayerRecordVariables => playerRecordVariables;

        public PlayerRecordManifestSetReservation() { 
        }
        public PlayerRecordManifestSetReservation(string setName, short setMinSetId, short setMaxSetId)
        {
            name = setName;
            minSetId = setMinSetId;
            maxSetId = setMaxSetId;
        }

        /// <summary>
        /// While adding a playerRecordVariable to a reservation, this method will get the next available setId for the playerRecordVariable its being added.
        /// We first check for a set that has available room, as in, has a set someone else has gotten before that isn't full. If not, it checks
        /// for if we have a set in the size range the reservation provides (16 / SETS_PER_RESERVATION), if it does, we add a new set id, else we return a bool saying
        /// there were no remaining vailable id.
        /// </summary>
        /// <param name="playerRecordVariable"></param>
        /// <returns></returns>
        public bool TryAddPlayerRecordVariable(PlayerRecordVariableData playerRecordVariable)
        {
            short setId;
            int setPos;
           if (TryGetNextAvailableSetAndPosition(playerRecordVariable, out setId, out setPos)) 
            {
                playerRecordVariable.SetId = setId;
                playerRecordVariable.SetPosition = setPos;
                playerRecordVariables.Add(playerRecordVariable);
                return true;
            }

           return false;
        }

        /// <summary>
        /// First reuses a set with room whose type and scope both match; otherwise opens a new set.
        /// This mutates the set counts even when a caller only asks where a variable would go.
        /// </summary>
        public bool TryGetNextAvailableSetAndPosition(PlayerRecordVariableData playerRecordVariable, out short setId, out int setPosition)
        {
            //find a set that has room, and matches the type of hte player record variable.
            foreach (var set in setInformation)
            {
                if (set.SetDataType == playerRecordVariable.DataType && set.SetScope == playerRecordVariable.Scope && !set.IsFull)
                {
                    setId = set.SetId;
                    // The position is the count taken before the increment, so slots run 0, 1, 2
                    // and so on with no gaps.
                    setPosition = set.NumVariablesInSet;
                    set.NumVariablesInSet++;
                    return true;
                }
            }

            //no sets have available positions, add a new set, based on the setMin + the current set count and return zero for the set position.
            if (setInformation.Count < PlayerRecordManifestData.SETS_PER_RESERVATION) 
            {
                // New set ids are minSetId + count, e.g. min 20 with 3 sets gives 23. maxSetId is
                // not consulted here.
                PlayerRecordManifestSetInformation newSet = new PlayerRecordManifestSetInformation((short)(this.minSetId + setInformation.Count), playerRecordVariable.DataType, playerRecordVariable.Scope);
                setId = newSet.SetId;
                setPosition = newSet.NumVariablesInSet;
                newSet.NumVariablesInSet++;
                setInformation.Add(newSet);
                return true;
            }

            //return false if we're out of usable set positions... will need a new reservation for this variable to exist.
            setId = 0; //we return zero for the setID of the playerRecordVariable if we don't see space in the manifest for it.
            setPosition = 0;
           return false;
        }

        public void PurgeMissingEntries()
        {

        }
    }
}
