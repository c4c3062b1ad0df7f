// Stand-ins for the simulation's helpers the client calls (not rebuilt here), reading the stand-in databases: the hub is the world outside any run, with no stage; the intro stage is a standard run's first stage.
using LansaLix.Ares.WorldGen;

namespace LansaLix.Ares
{
    public static partial class WorldGenerationHelper
    {
        public const int ABSOLUTE_LAYER_COUNTER_STARTING_VALUE = 0;

        public static bool IsCurrentWorldHub(WorldGenerationDB.IReadonly worldGenerationDB)
        {
            return string.IsNullOrEmpty(worldGenerationDB.GetStageGuid());
        }

        public static bool IsCurrentWorldIntroStage(WorldGenerationDB.IReadonly worldGenerationDB, GlobalGameData globalGameData)
        {
            Stage introStage = globalGameData.GetStandardRunConfigurationData()?.InitialStage;
            return introStage != null && worldGenerationDB.GetStageGuid() == introStage.Guid;
        }
    }

    public static partial class UnitCombatDBHelper
    {
        public static bool GetUnitIsPlayer(UnitCombatDB.IReadonly unitCombatDB, EntityHandle unit, out string playerId)
        {
            playerId = unitCombatDB.GetPlayerId(unit);
            return !string.IsNullOrEmpty(playerId);
        }
    }

    public static partial class UnitStatsHelpers
    {
        /// <summary>
        /// Stats are kept in hundredths of their shown value.
        /// </summary>
        public const int UnitStatNumberForDisplayDivisor = 100;
    }
}
