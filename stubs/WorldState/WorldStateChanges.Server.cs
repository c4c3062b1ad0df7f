// Stand-in for the simulation's record of world-state changes (continued; not rebuilt here): the
// changes the world server and its load helper raise or read.
using System.Collections.Generic;

namespace LansaLix.Ares
{
    public sealed partial class WorldStateChanges : WorldStateChanges.IReadonly
    {
        public interface IReadonly
        {
            IReadOnlyList<WorldStateChange> WorldStateChangesListRo { get; }
        }

        public void Add(WorldStateChange change, bool logChange)
        {
            changes.Add(change);
            if (logChange)
                Log.Info(LogGroups.Engine, change.ToString());
        }

        public void Clear() => changes.Clear();

        public bool TryGetMostRecentWorldStateChangeOfType<T>(out T change) where T : WorldStateChange
        {
            for (int i = changes.Count - 1; i >= 0; --i)
            {
                if (changes[i] is T found)
                {
                    change = found;
                    return true;
                }
            }
            change = null;
            return false;
        }
    }

    public sealed record WorldStateChangeEntityAdded(EntityHandle EntityHandle) : WorldStateChange;

    /// <summary>
    /// The player's unit is ready to be saved, with the hashes of its save as loaded.
    /// </summary>
    public sealed record WorldStateChangePlayerSaveEnable(PlayerSaveHashes saveHashes) : WorldStateChange;

    /// <summary>
    /// A change the player's next save is expected to include.
    /// </summary>
    public sealed record WorldStateChangeSetPlayerSaveDebugFlag(string PlayerId, SaveComponent SaveComponent) : WorldStateChange;

    public sealed record WorldStateChangeLifePointsUpdated(int LifePoints) : WorldStateChange;
    public sealed record WorldStateChangeCharacterClassSet(EntityHandle Unit, CharacterClassData CharacterClassData, int CurrentHealth, int MaxHealth) : WorldStateChange;
    public sealed record WorldStateChangeCharacterSheetLoaded(EntityHandle Unit, int SeasonLevel, int XpRequiredForLevelUp, int SeasonXp, HpEnergyShield HpEnergyShield) : WorldStateChange;
}
