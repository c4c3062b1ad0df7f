// Stand-in for the simulation's unit combat DB (continued): the player units the client sees, who
// plays them and under what name.
using System;

namespace LansaLix.Ares
{
    public sealed partial class UnitCombatDB
    {
        /// <summary>
        /// Adds the unit entity played by the player's character.
        /// </summary>
        public EntityHandle AddPlayerUnit(EntityHandle handle, string playerId, string characterId, string displayName)
        {
            AddUnit(handle, Team.Player);
            SetPlayer(handle, playerId, string.Empty);
            Set(handle, "characterId", characterId);
            Set(handle, "displayName", displayName);
            return handle;
        }

        public string GetDisplayName(EntityHandle unit) => Get(unit, "displayName", string.Empty);

        public EntityHandle GetEntityHandleByPlayerIdCharacterId(string playerId, string characterId)
        {
            return FindUnit(unit => GetPlayerId(unit).Equals(playerId, StringComparison.OrdinalIgnoreCase)
                && Get(unit, "characterId", string.Empty).Equals(characterId, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Empty when no unit has the name.
        /// </summary>
        public string GetPlayerIdByDisplayName(string displayName)
        {
            return GetPlayerId(FindUnit(unit => GetDisplayName(unit).Equals(displayName, StringComparison.OrdinalIgnoreCase)));
        }

        private EntityHandle FindUnit(Func<EntityHandle, bool> match)
        {
            foreach (EntityHandle unit in units)
            {
                if (match(unit))
                    return unit;
            }
            return EntityHandle.InvalidEntity;
        }

        public partial interface IReadonly
        {
            string GetDisplayName(EntityHandle unit);
            EntityHandle GetEntityHandleByPlayerIdCharacterId(string playerId, string characterId);
            string GetPlayerIdByDisplayName(string displayName);
        }
    }
}
