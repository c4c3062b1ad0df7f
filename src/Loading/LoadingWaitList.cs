using System.Collections.Generic;

namespace LansaLix.Loading
{
    /// <summary>
    /// The waits a loading step is held by.
    /// </summary>
    public sealed class LoadingWaitList
    {
        public sealed class Components
        {
            public ClientApplicationState appState;
        }

        private readonly List<WaitForPredicate> waits = new List<WaitForPredicate>();

        public void AddWait(WaitForPredicate wait)
        {
            wait.Start();
            waits.Add(wait);
        }

        /// <summary>
        /// Drops the waits that are over; true when none is left.
        /// </summary>
        public bool Update(Components comps)
        {
            waits.RemoveAll(wait => wait.Update(comps));
            return waits.Count == 0;
        }
    }
}
