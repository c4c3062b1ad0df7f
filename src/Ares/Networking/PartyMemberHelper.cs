using System;

namespace LansaLix.Ares.Networking
{
    public static class PartyMemberHelper
    {
        /// <summary>
        /// True when one of the members is the player and character whose unit is handle.
        /// </summary>
        public static bool Contains(PartyMember[] members, EntityHandle handle, UnitCombatDB.IReadonly unitCombatDbRo)
        {
            return Find(members, handle, unitCombatDbRo) != null;
        }

        /// <summary>
        /// The member whose unit is handle; null when none is.
        /// </summary>
        public static PartyMember Find(PartyMember[] members, EntityHandle handle, UnitCombatDB.IReadonly unitCombatDbRo)
        {
            foreach (PartyMember member in members)
            {
                if (unitCombatDbRo.GetEntityHandleByPlayerIdCharacterId(member.playerId, member.characterId) == handle)
                {
                    return member;
                }
            }
            return null;
        }

        /// <summary>
        /// True when the party has the player; no party has no one.
        /// </summary>
        public static bool Contains(PartyWrapper party, string playerId)
        {
            if (party != null)
            {
                foreach (PartyMember member in party.members)
                {
                    if (member.playerId.Equals(playerId, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
