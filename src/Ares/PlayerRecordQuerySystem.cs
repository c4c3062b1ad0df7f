using System;
using System.Collections.Generic;
using LansaLix.SharedDataLoader;

namespace LansaLix.Ares
{
    /// <summary>
    /// Answers a player record condition from the records the world state holds for the player.
    /// </summary>
    public static class PlayerRecordQuerySystem
    {
        /// <summary>
        /// The condition's variable is read at the set and position the record manifest gave it: a
        /// bool set packs a variable a bit, a byte set a byte and an integer set four bytes. A set
        /// the player doesn't hold reads as zero. The value read is compared with the condition's
        /// value by its comparison method; a condition with no variable is never met.
        /// </summary>
        public static bool MakeConditionQuery(EntityHandle playerHandle, PlayerRecordCondition condition, WorldEngine.IReadonly worldEngineRo, WorldState.IReadonly worldStateRo, AssetLibrary assetLibrary)
        {
            if (!condition.IsValid)
            {
                return false;
            }

            PlayerRecordVariableData variable = condition.PlayerRecordVariable;
            var bytes = new byte[PlayerRecordManifestData.MAX_BYTES_PER_SET];
            using (GenericPools.GetList(out List<IPlayerRecordVariableSet> variableSets))
            {
                worldStateRo.GetPlayerRecordDBRo().GetAllVariableSets(playerHandle, variableSets);
                IPlayerRecordVariableSet variableSet = variableSets.Find(set => set.SetId == variable.SetId);
                if (variableSet != null)
                {
                    byte[] setBytes = Convert.FromBase64String(variableSet.ToBase64());
                    Array.Copy(setBytes, bytes, Math.Min(setBytes.Length, bytes.Length));
                }
            }

            var recorded = new PlayerRecordFlexVariable();
            int position = variable.SetPosition;
            switch (variable.DataType)
            {
                case PlayerRecordVariableDataType.Bool:
                    recorded.Set((bytes[position / 8] & (1 << (position % 8))) != 0);
                    break;
                case PlayerRecordVariableDataType.Byte:
                    recorded.Set(bytes[position]);
                    break;
                case PlayerRecordVariableDataType.Integer:
                    recorded.Set(BitConverter.ToInt32(bytes, position * sizeof(int)));
                    break;
            }

            switch (condition.ComparisonMethod)
            {
                case PlayerRecordQueryComparisonMethod.Equals:
                    return recorded == condition.Value;
                case PlayerRecordQueryComparisonMethod.NotEquals:
                    return recorded != condition.Value;
                case PlayerRecordQueryComparisonMethod.GreaterThan:
                    return recorded > condition.Value;
                case PlayerRecordQueryComparisonMethod.LessThan:
                    return recorded < condition.Value;
                default:
                    return false;
            }
        }
    }
}
