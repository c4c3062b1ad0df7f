namespace LansaLix
{
    /// <summary>
    /// Shows a remote player's unit from the world state.
    /// </summary>
    public partial interface IDataViewerUnitRemotePlayer
    {
    }
}
