// Stand-in for the platform layer (Steam and the like are not here): the internet connection the platform reports, online unless set otherwise.
namespace LansaLix
{
    public enum OnlineStatus
    {
        Unknown,
        Online,
        Offline,
    }

    public interface IPlatformSystemStateReadonly
    {
        OnlineStatus GetOnlineStatus();
    }

    public static partial class PlatformSystem
    {
        public sealed partial class State : IPlatformSystemStateReadonly
        {
            public OnlineStatus onlineStatus = OnlineStatus.Online;

            public OnlineStatus GetOnlineStatus() => onlineStatus;
        }
    }
}
