namespace LansaLix
{
    /// <summary>
    /// A player's unit (the screens' issue writes the rest).
    /// </summary>
    public partial class WorldPlayerUnitController : WorldUnitController
    {
    }
}
