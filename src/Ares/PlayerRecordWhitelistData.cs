/*
 * Holds a list of player-record variables; IsWhitelisted reports whether a given variable appears
 * in it, searching the list linearly with List.Contains.
 */
using System.Collections.Generic;

using UnityEngine;

namespace LansaLix.Ares
{
    [CreateAssetMenu(
        fileName = "PlayerRecordWhitelistData",
        menuName = "Artemis/PlayerRecordWhitelistData")]
    public sealed class PlayerRecordWhitelistData : ScriptableObject
    {
        [SerializeField]
        private List<PlayerRecordVariableData> playerRecordVariables = new List<PlayerRecordVariableData>();

        public bool IsWhitelisted(PlayerRecordVariableData data)
        {
            return playerRecordVariables.Contains(data);
        }
    }
}
