/*
 * Keeps a hand-picked list of player-record variables and answers whether a given one is on that
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    [CreateAssetMenu(fileName = "PlayerRecordWhitelistData", menuName = "Artemis/PlayerRecordWhitelistData")]
    public sealed class PlayerRecordWhitelistData : ScriptableObject
    {
        public bool IsWhitelisted(PlayerRecordVariableData data)
        {
            // List.Contains scans the list in order using element equality, so each lookup costs
            // time in proportion to the list size.
            return playerRecordVariables.Contains(data);
        }

        [SerializeField]
        private List<PlayerRecordVariableData> playerRecordVariables = new List<PlayerRecordVariableData>();
    }
}
