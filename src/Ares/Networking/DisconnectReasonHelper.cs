namespace LansaLix.Ares.Networking
{
    public static class DisconnectReasonHelper
    {
        /// <summary>
        /// Whether a party leader who leaves for this reason leaves the party without a leader in
        /// the run: they dropped out or were removed, while the run itself goes on.
        /// </summary>
        public static bool ShouldServerReassignPartyLeader(DisconnectReason reason)
        {
            switch (reason)
            {
                case DisconnectReason.Unknown:
                case DisconnectReason.Kick:
                case DisconnectReason.Afk:
                case DisconnectReason.ClientFellBehind:
                case DisconnectReason.SentBadData:
                case DisconnectReason.GoingOffline:
                    return true;
                default:
                    return false;
            }
        }
    }
}
