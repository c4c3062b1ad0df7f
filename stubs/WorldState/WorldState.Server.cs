// Stand-in for the simulation engine's world state (continued; not rebuilt here): the databases
// the world server and its save and load helpers use, the world's hash and its copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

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
        /// The hash of the world generation, every unit's stats, inventories, currencies, cosmetics
        /// and seasons: the parts of the world the stand-in keeps in order.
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
            inventoryDB.GetVerifyHash(hash);
            seasonDB.GetVerifyHash(hash);
            return hash.hash;
        }

        /// <summary>
        /// Makes copyTo the same world, sharing nothing that changes with this one: each database's
        /// fields take copies of this one's values. A state container copies itself, a collection is
        /// copied item by item and another object field by field; data objects, strings, values and
        /// a database's pointer at another database of the world stay as they are. The world
        /// generation copies itself. There is no physics to leave out.
        /// </summary>
        public void CopyTo(WorldState copyTo, CopyOptions copyOptions)
        {
            FieldInfo[] databaseFields = typeof(WorldState).GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
            var databases = new HashSet<object>(databaseFields.Select(field => field.GetValue(this)), ReferenceEqualityComparer.Instance);
            foreach (FieldInfo databaseField in databaseFields)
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
                    if (!databases.Contains(value))
                        field.SetValue(to, Copy(value));
                }
            }
        }

        private static object Copy(object value)
        {
            Type type = value?.GetType();
            if (value == null || value is string || value is UnityEngine.Object || type.IsValueType)
                return value;
            if (value is Array array)
            {
                var arrayCopy = (Array)array.Clone();
                for (int i = 0; i < array.Length; i++)
                    arrayCopy.SetValue(Copy(array.GetValue(i)), i);
                return arrayCopy;
            }
            Type copyToType = typeof(ICopyTo<>).MakeGenericType(type);
            if (copyToType.IsAssignableFrom(type))
                return copyToType.GetMethod("CopyTo").Invoke(value, new[] { Activator.CreateInstance(type, true) });
            if (value is IDictionary dictionary)
            {
                var dictionaryCopy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry entry in dictionary)
                    dictionaryCopy.Add(entry.Key, Copy(entry.Value));
                return dictionaryCopy;
            }
            if (value is IEnumerable items)
            {
                object collectionCopy = Activator.CreateInstance(type);
                MethodInfo add = type.GetMethod("Add");
                foreach (object item in items)
                    add.Invoke(collectionCopy, new[] { Copy(item) });
                return collectionCopy;
            }
            object copy = RuntimeHelpers.GetUninitializedObject(type);
            for (; type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    field.SetValue(copy, Copy(field.GetValue(value)));
            }
            return copy;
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
