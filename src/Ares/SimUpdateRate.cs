namespace LansaLix.Ares
{
    /// <summary>
    /// How often the simulation steps: its frames a second.
    /// </summary>
    public static class SimUpdateRate
    {
        public const int UpdateRateFixed = 20;
    }
}
