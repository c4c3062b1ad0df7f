namespace LansaLix.Ares
{
    /// <summary>
    /// Debug text the server gathers while it runs a frame, attached to the frame's world state
    /// for desync reports. This build gathers none.
    /// </summary>
    public static class ServerDebug
    {
        public static string FinishServer()
        {
            return string.Empty;
        }
    }
}
