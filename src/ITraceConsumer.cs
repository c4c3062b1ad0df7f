/*
 * Defines the kinds of trace record and a consumer that takes records one at a time and flushes on
 * request.
 */
namespace LansaLix
{
    public enum TraceRecordType : byte
    {
        None,
        Instant,
        ProfileComplete,
        ProfileBeg,
        ProfileEnd,
    }

    public interface ITraceConsumer
    {
        void Add(TraceRecord record);

        void Flush();
    }
}
