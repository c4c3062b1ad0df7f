namespace LansaLix
{
    /// <summary>
    /// Names a client prediction, so what was spawned for it can be undone when the server
    /// disagrees. Invalid marks what no prediction made.
    /// </summary>
    public enum PredictionId : uint
    {
        Invalid = 0,
    }
}
