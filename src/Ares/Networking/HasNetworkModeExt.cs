/*
 * Extension helpers that report whether a network mode switch is pending and read the current
 * mode, logging a warning if a switch is still pending.
 */
namespace LansaLix.Ares.Networking
{
    public static class HasNetworkModeExt
    {
        public static NetworkMode GetValidatedCurrentNetworkMode(this IHasNetworkMode networkModeProvider)
        {
            // The assert only logs; the current mode is returned even while a switch is pending.
            Log.AssertWarning(LogGroups.Networking, networkModeProvider.IsWaitingForNextNetworkMode() == false, "Shouldn't be calling backend service while waiting for next network mode");

            return networkModeProvider.CurrentNetworkMode;
        }

        public static bool IsWaitingForNextNetworkMode(this IHasNetworkMode networkModeProvider)
        {
            // A pending mode equal to the current one does not count as waiting, so a
            // NextNetworkMode of null or of CurrentNetworkMode both give false.
            return (networkModeProvider.NextNetworkMode.HasValue && networkModeProvider.NextNetworkMode.Value != networkModeProvider.CurrentNetworkMode);
        }
    }
}
