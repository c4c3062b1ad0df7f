// Stand-in for the simulation engine's world state (continued): the season database the client reads.
namespace LansaLix.Ares
{
    public sealed partial class WorldState
    {
        private readonly SeasonDB seasonDB = new SeasonDB();

        public SeasonDB.IReadonly GetSeasonDBRo() => seasonDB;

        public partial interface IReadonly
        {
            SeasonDB.IReadonly GetSeasonDBRo();
        }
    }
}
