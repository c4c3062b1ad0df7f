// Stand-in for the simulation engine's world state (continued): the season database, the AI units' intents and the interactables the client reads.
namespace LansaLix.Ares
{
    public sealed partial class WorldState
    {
        private readonly SeasonDB seasonDB = new SeasonDB();

        public SeasonDB.IReadonly GetSeasonDBRo() => seasonDB;

        public AIActionIntentDB.IReadonly GetAIActionIntentDBRo() => aiActionIntentDB;

        public InteractableDB.IReadonly GetInteractableDBRo() => interactableDB;

        public partial interface IReadonly
        {
            SeasonDB.IReadonly GetSeasonDBRo();
            AIActionIntentDB.IReadonly GetAIActionIntentDBRo();
            InteractableDB.IReadonly GetInteractableDBRo();
        }
    }
}
