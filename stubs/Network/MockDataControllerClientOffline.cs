// Stand-in for the offline backend that serves an offline session (not here): the progress-report entries the session adds.
using System.Collections.Generic;
using LansaLix.EcsEventSystem;

namespace LansaLix
{
    public sealed class MockDataControllerClientOffline
    {
        public List<Event> ProgressReportEntries { get; } = new List<Event>();

        public void AddProgressReportEntry(Event entry)
        {
            ProgressReportEntries.Add(entry);
        }
    }
}
