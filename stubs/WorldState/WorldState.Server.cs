// Stand-in for the simulation engine's world state (continued; not rebuilt here): the databases
// the world server and its save and load helpers use, the world's hash and its copy.
using System.Collections;
using System.Reflection;

namespace LansaLix.Ares
{
    public sealed partial class WorldState
    {
        public enum CopyOptions
        {
            None,
            DontCopyPhysics,
        }

        private readonly QuestDB questDB = new QuestDB();
        private readonly CosmeticVaultDB cosmeticVaultDB = new CosmeticVaultDB();
        private readonly FriendshipDB friendshipDB = new FriendshipDB();
        private readonly PlayerRecordDBV2 playerRecordDB = new PlayerRecordDBV2();
        private readonly PlainItemDB plainItemDB = new PlainItemDB();
        private readonly QuestRewardLootPackDB questRewardLootPackDB = new QuestRewardLootPackDB();
        private readonly PlayerRecordLootPackDB playerRecordLootPackDB = new PlayerRecordLootPackDB();
        private readonly InteractableDB interactableDB = new InteractableDB();
        private readonly StageRecordDB stageRecordDB = new StageRecordDB();

        public QuestDB GetQuestDB() => questDB;
        public QuestDB.IReadonly GetQuestDBRo() => questDB;
        public CosmeticVaultDB GetCosmeticVaultDB() => cosmeticVaultDB;
        public CosmeticVaultDB.IReadonly GetCosmeticVaultDBRo() => cosmeticVaultDB;
        public FriendshipDB GetFriendshipDB() => friendshipDB;
        public FriendshipDB.IReadonly GetFriendshipDBRo() => friendshipDB;
        public PlayerRecordDBV2 GetPlayerRecordDB() => playerRecordDB;
        public PlayerRecordDBV2.IReadonly GetPlayerRecordDBRo() => playerRecordDB;
        public PlainItemDB GetPlainItemDB() => plainItemDB;
        public PlainItemDB.IReadonly GetPlainItemDBRo() => plainItemDB;
        public QuestRewardLootPackDB GetQuestRewardLootPackDB() => questRewardLootPackDB;
        public QuestRewardLootPackDB.IReadonly GetQuestRewardLootPackDBRo() => questRewardLootPackDB;
        public PlayerRecordLootPackDB GetPlayerRecordLootPackDB() => playerRecordLootPackDB;
        public PlayerRecordLootPackDB.IReadonly GetPlayerRecordLootPackDBRo() => playerRecordLootPackDB;
        public InteractableDB GetInteractableDB() => interactableDB;
        public StageRecordDB GetStageRecordDB() => stageRecordDB;
        public StageRecordDB.IReadonly GetStageRecordDBRo() => stageRecordDB;
        public SeasonDB GetSeasonDB() => seasonDB;
        public EntityDB.IReadonly GetEntityDBRo() => entityDB;
        public EquipmentDB GetEquipmentDB() => equipmentDB;

        /// <summary>
        /// The hash of the world generation and of every unit's stats, the parts of the world the
        /// stand-in keeps in order.
        /// </summary>
        public int GetVerifyHash(VerifyHash hash)
        {
            worldGenerationDB.GetVerifyHash(hash);
            foreach (EntityHandle unit in unitCombatDB.GetUnits())
            {
                hash.Advance(unit);
                foreach (var (statDataGuid, value) in unitCombatDB.GetStats(unit))
                {
                    hash.Advance(statDataGuid);
                    hash.Advance(value);
                }
            }
            return hash.hash;
        }

        /// <summary>
        /// Makes copyTo the same world: each database's collections are filled with this one's
        /// entries (the entries themselves are shared, not copied) and its other fields take this
        /// one's values; the world generation copies itself. There is no physics to leave out.
        /// </summary>
        public void CopyTo(WorldState copyTo, CopyOptions copyOptions)
        {
            foreach (FieldInfo databaseField in typeof(WorldState).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                object from = databaseField.GetValue(this);
                object to = databaseField.GetValue(copyTo);
                if (from is WorldGenerationDB worldGeneration)
                {
                    worldGeneration.CopyTo((WorldGenerationDB)to);
                    continue;
                }
                foreach (FieldInfo field in databaseField.FieldType.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                {
                    object value = field.GetValue(from);
                    if (value is IDictionary dictionary)
                    {
                        var target = (IDictionary)field.GetValue(to);
                        target.Clear();
                        foreach (DictionaryEntry entry in dictionary)
                            target.Add(entry.Key, entry.Value);
                    }
                    else if (value is IEnumerable items && !(value is string))
                    {
                        object target = field.GetValue(to);
                        MethodInfo add = field.FieldType.GetMethod("Add");
                        field.FieldType.GetMethod("Clear").Invoke(target, null);
                        foreach (object item in items)
                            add.Invoke(target, new[] { item });
                    }
                    else
                    {
                        field.SetValue(to, value);
                    }
                }
            }
        }

        public partial interface IReadonly
        {
            QuestDB.IReadonly GetQuestDBRo();
            CosmeticVaultDB.IReadonly GetCosmeticVaultDBRo();
            FriendshipDB.IReadonly GetFriendshipDBRo();
            PlayerRecordDBV2.IReadonly GetPlayerRecordDBRo();
            PlainItemDB.IReadonly GetPlainItemDBRo();
            QuestRewardLootPackDB.IReadonly GetQuestRewardLootPackDBRo();
            PlayerRecordLootPackDB.IReadonly GetPlayerRecordLootPackDBRo();
            StageRecordDB.IReadonly GetStageRecordDBRo();
            CharacterClassDB.IReadonly GetCharacterClassDBRo();
            BoostedXpDB.IReadonly GetBoostedXpDBRo();
            EntityDB.IReadonly GetEntityDBRo();
            RunTrackingDB.IReadonly GetRunTrackingDBRo();
            int GetVerifyHash(VerifyHash hash);
            void CopyTo(WorldState copyTo, CopyOptions copyOptions);
        }
    }
}
