// Stand-in for the simulation's player record database (not rebuilt here): each player unit's
// record variable sets, as the bytes they were loaded from, with the patch version, the intro-run
// flag and the hub dialogue events rolled, kept as the project's code writes them.
using System;
using System.Collections.Generic;

namespace LansaLix.Ares
{
    /// <summary>
    /// Stand-in for the simulation's set of player record variables of one data type.
    /// </summary>
    public interface IPlayerRecordVariableSet : IVerifyHash
    {
        short SetId { get; }
        PlayerRecordVariableDataType DataType { get; }
        string ToBase64();
    }

    /// <summary>
    /// A set kept as its bytes; a set whose text is not base64 can't be made.
    /// </summary>
    public abstract class PlayerRecordVariableSet : IPlayerRecordVariableSet
    {
        private readonly byte[] bytes;

        protected PlayerRecordVariableSet(short setId, string base64EncodedData)
        {
            SetId = setId;
            bytes = Convert.FromBase64String(base64EncodedData);
        }

        public short SetId { get; }
        public abstract PlayerRecordVariableDataType DataType { get; }
        public string ToBase64() => Convert.ToBase64String(bytes);

        public int GetVerifyHash(VerifyHash hash)
        {
            foreach (byte value in bytes)
                hash.Advance(value);
            return hash.hash;
        }
    }

    public sealed class PlayerRecordBoolVariableSet : PlayerRecordVariableSet
    {
        public PlayerRecordBoolVariableSet(short setId, string base64EncodedData) : base(setId, base64EncodedData) { }
        public override PlayerRecordVariableDataType DataType => PlayerRecordVariableDataType.Bool;
    }

    public sealed class PlayerRecordByteVariableSet : PlayerRecordVariableSet
    {
        public PlayerRecordByteVariableSet(short setId, string base64EncodedData) : base(setId, base64EncodedData) { }
        public override PlayerRecordVariableDataType DataType => PlayerRecordVariableDataType.Byte;
    }

    public sealed class PlayerRecordIntegerVariableSet : PlayerRecordVariableSet
    {
        public PlayerRecordIntegerVariableSet(short setId, string base64EncodedData) : base(setId, base64EncodedData) { }
        public override PlayerRecordVariableDataType DataType => PlayerRecordVariableDataType.Integer;
    }

    public sealed partial class PlayerRecordDBV2 : PlayerRecordDBV2.IReadonly
    {
        private sealed class UnitRecords
        {
            public readonly List<IPlayerRecordVariableSet> variableSets = new List<IPlayerRecordVariableSet>();
            public int patchVersion;
            public bool introRunCompleted;
            public int runsCompletedWhenDialogueEventsWereSaved;
            public readonly List<string> rolledDialogueEventGuids = new List<string>();
        }

        private readonly Dictionary<EntityHandle, UnitRecords> units = new Dictionary<EntityHandle, UnitRecords>();

        private UnitRecords For(EntityHandle unit)
        {
            if (!units.TryGetValue(unit, out UnitRecords records))
                units.Add(unit, records = new UnitRecords());
            return records;
        }

        private UnitRecords Read(EntityHandle unit) => units.TryGetValue(unit, out UnitRecords records) ? records : new UnitRecords();

        public void RegisterEntity(EntityHandle unit) => For(unit);
        public bool GetHasEntity(EntityHandle unit) => units.ContainsKey(unit);

        /// <summary>
        /// A set loaded replaces the unit's set of the same id.
        /// </summary>
        private void LoadVariableSet(EntityHandle unit, IPlayerRecordVariableSet variableSet)
        {
            List<IPlayerRecordVariableSet> sets = For(unit).variableSets;
            sets.RemoveAll(set => set.SetId == variableSet.SetId);
            sets.Add(variableSet);
        }

        public void LoadBoolVariableSet(EntityHandle unit, PlayerRecordBoolVariableSet variableSet) => LoadVariableSet(unit, variableSet);
        public void LoadByteVariableSet(EntityHandle unit, PlayerRecordByteVariableSet variableSet) => LoadVariableSet(unit, variableSet);
        public void LoadIntegerVariableSet(EntityHandle unit, PlayerRecordIntegerVariableSet variableSet) => LoadVariableSet(unit, variableSet);
        public void GetAllVariableSets(EntityHandle unit, List<IPlayerRecordVariableSet> result) => result.AddRange(Read(unit).variableSets);

        public void SetPatchVersion(EntityHandle unit, int patchVersion) => For(unit).patchVersion = patchVersion;
        public int GetPatchVersion(EntityHandle unit) => Read(unit).patchVersion;
        public void LoadIntroRunCompleted(EntityHandle unit, bool completed) => For(unit).introRunCompleted = completed;
        public bool GetIntroRunCompleted(EntityHandle unit) => Read(unit).introRunCompleted;

        public void LoadSavedHubRolledDialogueEvents(EntityHandle unit, int runsCompleted, List<string> rolledEventGuids)
        {
            UnitRecords records = For(unit);
            records.runsCompletedWhenDialogueEventsWereSaved = runsCompleted;
            records.rolledDialogueEventGuids.Clear();
            records.rolledDialogueEventGuids.AddRange(rolledEventGuids);
        }

        public int GetRunsCompletedWhenDialogueEventsWereSaved(EntityHandle unit) => Read(unit).runsCompletedWhenDialogueEventsWereSaved;
        public List<string> GetSavedHubRolledDialogueEventGuids(EntityHandle unit) => Read(unit).rolledDialogueEventGuids;
        public void GetSavedHubRolledDialogueEventGuids(EntityHandle unit, List<string> result) => result.AddRange(Read(unit).rolledDialogueEventGuids);

        public partial interface IReadonly
        {
            bool GetHasEntity(EntityHandle unit);
            void GetAllVariableSets(EntityHandle unit, List<IPlayerRecordVariableSet> result);
            int GetPatchVersion(EntityHandle unit);
            bool GetIntroRunCompleted(EntityHandle unit);
            int GetRunsCompletedWhenDialogueEventsWereSaved(EntityHandle unit);
            List<string> GetSavedHubRolledDialogueEventGuids(EntityHandle unit);
            void GetSavedHubRolledDialogueEventGuids(EntityHandle unit, List<string> result);
        }
    }
}
