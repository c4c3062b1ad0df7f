// Stand-in for the game's HTTP request interface (continued; the backend is not here): what the world server asks of it. The stand-in's backend takes requests without a login, has no analytics settings and sets no anti-cheat limits.
namespace LansaLix
{
    /// <summary>
    /// The analytics settings the backend hands out.
    /// </summary>
    public sealed class AnalyticsConfigurationData
    {
    }

    /// <summary>
    /// The limits the backend sets on progress made offline.
    /// </summary>
    public sealed class AntiCheatParams
    {
    }

    public partial interface IHttpRequest
    {
        bool HasAuthenticationToken();
        AnalyticsConfigurationData GetAnalyticsConfigurationData();
        AntiCheatParams GetAntiCheatParams();
    }

    public sealed partial class BackendHttpRequest
    {
        public bool HasAuthenticationToken() => true;
        public AnalyticsConfigurationData GetAnalyticsConfigurationData() => null;
        public AntiCheatParams GetAntiCheatParams() => new AntiCheatParams();
    }

    public sealed partial class LocalHttpRequest
    {
        public bool HasAuthenticationToken() => true;
        public AnalyticsConfigurationData GetAnalyticsConfigurationData() => null;
        public AntiCheatParams GetAntiCheatParams() => new AntiCheatParams();
    }
}
