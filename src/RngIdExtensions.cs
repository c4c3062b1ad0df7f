/// <summary>
/// Classifies RngId values: NonDeterministic is excluded from determinism, debug logging and
/// advancing, the default value also never advances, only Master is reserved, and none is
/// resetable.
/// </summary>
public static class RngIdExtensions
{
    public static bool IsAdvanceNode(this RngId rngId)
    {
        return rngId != default(RngId) && rngId != RngId.NonDeterministic;
    }

    public static bool IsReserved(this RngId rngId)
    {
        return rngId == RngId.Master;
    }

    public static bool IsResetable(this RngId rngId)
    {
        return false;
    }

    public static bool IsDebugLog(this RngId rngId)
    {
        return rngId != RngId.NonDeterministic;
    }

    public static bool IsDeterministic(this RngId rngId)
    {
        return rngId != RngId.NonDeterministic;
    }
}
