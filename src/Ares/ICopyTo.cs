namespace LansaLix.Ares
{
    /// <summary>
    /// A state container that copies its whole state into another instance, so a world state can be
    /// copied without new allocations.
    /// </summary>
    public interface ICopyTo<T>
    {
        T CopyTo(T copyTo);
    }
}
