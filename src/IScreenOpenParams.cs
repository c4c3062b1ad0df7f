namespace LansaLix
{
    /// <summary>
    /// What a screen is opened with, handed to its initialization.
    /// </summary>
    public interface IScreenOpenParams
    {
    }
}
