namespace LansaLix.Ares
{
    public static class SimUpdateRate
    {
        /// <summary>
        /// Sim frames per second: the server steps the simulation every 0.05 seconds.
        /// </summary>
        public const int UpdateRateFixed = 20;
    }
}
