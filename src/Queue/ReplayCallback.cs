namespace LansaLix.Queue
{
    public static class ReplayCallback
    {
        /// <summary>
        /// Fills the unused parameter slots of a recorded callback; nothing is written for it.
        /// </summary>
        public struct UnusedParam
        {
        }
    }
}
