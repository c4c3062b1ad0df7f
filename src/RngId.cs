/// <summary>
/// Names a random-number stream of the simulation. None, the default, names no stream.
/// </summary>
public enum RngId : byte
{
    None,
    Master,
    NonDeterministic,
}
