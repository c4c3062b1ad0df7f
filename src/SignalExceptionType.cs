/*
 * Declares an enum whose single member is None.
 */
namespace LansaLix
{
    public enum SignalExceptionType
    {
        None,
    }
}
