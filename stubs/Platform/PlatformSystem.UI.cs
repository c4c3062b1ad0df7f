// Stand-in for the platform layer (Steam and the like are not here): the player's friends on the platform, as the host sets them.
using System.Collections.Generic;

namespace LansaLix
{
    public interface IPlatformSystemState : IPlatformSystemStateReadonly
    {
        IReadOnlyList<PlatformFriend> GetFriends();
    }

    public static partial class PlatformSystem
    {
        public sealed partial class State : IPlatformSystemState
        {
            public readonly List<PlatformFriend> friends = new List<PlatformFriend>();

            public IReadOnlyList<PlatformFriend> GetFriends() => friends;
        }
    }
}
