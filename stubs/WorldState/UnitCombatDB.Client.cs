// Stand-in for the simulation's unit combat DB (continued): the player units, who plays them, under what name and in what party.
using System;
using System.Collections.Generic;
using System.Linq;

namespace LansaLix.Ares
{
    public sealed partial class UnitCombatDB
    {
        private sealed class PlayerUnit
        {
            public string playerId;
            public string characterId;
            public string displayName;
            public string partyId = string.Empty;
        }

        private readonly Dictionary<EntityHandle, PlayerUnit> playerUnits = new Dictionary<EntityHandle, PlayerUnit>();

        /// <summary>
        /// Adds a unit played by the player's character; its handle is the next free one.
        /// </summary>
        public EntityHandle AddPlayerUnit(string playerId, string characterId, string displayName)
        {
            var handle = new EntityHandle(playerUnits.Count + 1);
            playerUnits[handle] = new PlayerUnit { playerId = playerId, characterId = characterId, displayName = displayName };
            return handle;
        }

        public bool GetHasEntity(EntityHandle unit) => playerUnits.ContainsKey(unit);

        public IReadOnlyList<EntityHandle> GetUnits() => playerUnits.Keys.ToList();

        public string GetDisplayName(EntityHandle unit) => playerUnits.TryGetValue(unit, out PlayerUnit playerUnit) ? playerUnit.displayName : string.Empty;

        public string GetPlayerId(EntityHandle unit) => playerUnits.TryGetValue(unit, out PlayerUnit playerUnit) ? playerUnit.playerId : string.Empty;

        public string GetPartyId(EntityHandle unit) => playerUnits.TryGetValue(unit, out PlayerUnit playerUnit) ? playerUnit.partyId : string.Empty;

        /// <summary>
        /// The player ids of the units in the unit's party, the unit's own included.
        /// </summary>
        public IReadOnlyList<string> GetPartyMembers(EntityHandle unit)
        {
            string partyId = GetPartyId(unit);
            return string.IsNullOrEmpty(partyId) ? new List<string>() : playerUnits.Values.Where(playerUnit => playerUnit.partyId == partyId).Select(playerUnit => playerUnit.playerId).ToList();
        }

        public EntityHandle GetEntityHandleByPlayerId(string playerId)
        {
            return FindPlayerUnit(playerUnit => playerUnit.playerId.Equals(playerId, StringComparison.OrdinalIgnoreCase));
        }

        public EntityHandle GetEntityHandleByPlayerIdCharacterId(string playerId, string characterId)
        {
            return FindPlayerUnit(playerUnit => playerUnit.playerId.Equals(playerId, StringComparison.OrdinalIgnoreCase) && playerUnit.characterId.Equals(characterId, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Empty when no unit has the name.
        /// </summary>
        public string GetPlayerIdByDisplayName(string displayName)
        {
            return GetPlayerId(FindPlayerUnit(playerUnit => playerUnit.displayName.Equals(displayName, StringComparison.OrdinalIgnoreCase)));
        }

        private EntityHandle FindPlayerUnit(Func<PlayerUnit, bool> match)
        {
            foreach (KeyValuePair<EntityHandle, PlayerUnit> entry in playerUnits)
            {
                if (match(entry.Value))
                {
                    return entry.Key;
                }
            }
            return EntityHandle.InvalidEntity;
        }

        public partial interface IReadonly
        {
            bool GetHasEntity(EntityHandle unit);
            IReadOnlyList<EntityHandle> GetUnits();
            string GetDisplayName(EntityHandle unit);
            string GetPlayerId(EntityHandle unit);
            string GetPartyId(EntityHandle unit);
            IReadOnlyList<string> GetPartyMembers(EntityHandle unit);
            EntityHandle GetEntityHandleByPlayerId(string playerId);
            EntityHandle GetEntityHandleByPlayerIdCharacterId(string playerId, string characterId);
            string GetPlayerIdByDisplayName(string displayName);
        }
    }
}
