// Stand-in for the backend's health check (the backend is not here): the backend answers while BackendStore.IsOnline.
namespace LansaLix
{
    public static partial class OfflineModeSystemHelper
    {
        public static bool IsBackendOnline(EnvironmentConfig.EnvironmentType environmentType)
        {
            return BackendStore.IsOnline;
        }
    }
}
