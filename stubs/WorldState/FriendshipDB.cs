// Stand-in for the simulation's FriendshipDB (not rebuilt here): each player unit's friendship
// points and level with each NPC, kept as the project's code writes them.
using System.Collections.Generic;

namespace LansaLix.Ares
{
    /// <summary>
    /// Stand-in for the simulation's friendship of a player with one NPC.
    /// </summary>
    public sealed class FriendshipState : FriendshipState.IReadonly
    {
        public interface IReadonly : IVerifyHash
        {
            string GetNpcGuid();
            int GetFriendshipPoints();
            int GetFriendshipLevel();
        }

        private readonly string npcGuid;
        public int friendshipPoints;
        public int friendshipLevel;

        public FriendshipState(string setNpcGuid)
        {
            npcGuid = setNpcGuid;
        }

        public string GetNpcGuid() => npcGuid;
        public int GetFriendshipPoints() => friendshipPoints;
        public int GetFriendshipLevel() => friendshipLevel;

        public int GetVerifyHash(VerifyHash hash)
        {
            hash.Advance(npcGuid);
            hash.Advance(friendshipPoints);
            hash.Advance(friendshipLevel);
            return hash.hash;
        }
    }

    public sealed partial class FriendshipDB : FriendshipDB.IReadonly
    {
        private readonly Dictionary<EntityHandle, List<FriendshipState>> units = new Dictionary<EntityHandle, List<FriendshipState>>();

        public void RegisterEntity(EntityHandle unit)
        {
            if (!units.ContainsKey(unit))
                units.Add(unit, new List<FriendshipState>());
        }

        public bool GetHasEntity(EntityHandle unit) => units.ContainsKey(unit);

        private FriendshipState For(EntityHandle unit, string npcGuid)
        {
            RegisterEntity(unit);
            FriendshipState state = units[unit].Find(s => s.GetNpcGuid() == npcGuid);
            if (state == null)
                units[unit].Add(state = new FriendshipState(npcGuid));
            return state;
        }

        public void SetFriendshipLevel(EntityHandle unit, string npcGuid, int level) => For(unit, npcGuid).friendshipLevel = level;
        public void SetFriendshipPoints(EntityHandle unit, string npcGuid, int points) => For(unit, npcGuid).friendshipPoints = points;

        public void GetFriendshipStates(EntityHandle unit, List<FriendshipState.IReadonly> result)
        {
            if (units.TryGetValue(unit, out List<FriendshipState> states))
                result.AddRange(states);
        }

        public partial interface IReadonly
        {
            bool GetHasEntity(EntityHandle unit);
            void GetFriendshipStates(EntityHandle unit, List<FriendshipState.IReadonly> result);
        }
    }
}
