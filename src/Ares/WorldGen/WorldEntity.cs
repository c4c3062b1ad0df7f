/*
 * Serializable record of one entity placed in the generated world. It holds class ids, currency
 * type, an objective flag and a gameplay tag. It also holds fixed-point position, rotation and
 * scale, an optional scaling model and chunk layer, a group suffix index, a wave reinforcement
 * flag and a world transform. The constructors only assign fields.
 */
using System;
using FixedPointy;
using LansaLix;
using UnityEngine.Serialization;

namespace LansaLix.Ares.WorldGen
{
    [Serializable]
    public class WorldEntity
    {
        public WorldEntity() { }

        /// <summary>
        /// Sets the placement fields; the auxiliary class ids, currencyType, gameplayTag and
        /// worldTransform keep their initial values.
        /// </summary>
        public WorldEntity(string setEntityClassId, bool setObjective,
            FixVec2Wrapper setPosition, FixWrapper setRotation, FixVec3Wrapper setScale, 
            CombatEncounterEnemyScalingModel? setScalingModel = null,
            int? setChunkLayerOfUnit = null, int setGroupSuffixIndex = -1, bool setWaveReinforcement = false)
        {
            entityClassId = setEntityClassId;

            objective = setObjective;
            position = setPosition;
            rotation = setRotation;
            scale = setScale;
            scalingModel = setScalingModel;
            chunkLayerOfUnit = setChunkLayerOfUnit;
            groupSuffixIndex = setGroupSuffixIndex;
            waveReinforcement = setWaveReinforcement;
        }
        /// <summary>
        /// Copies the fields assigned one by one below; gameplayTag and worldTransform keep their
        /// initial values in the new object.
        /// </summary>
        public WorldEntity(WorldEntity toCopy)
        {
            entityClassId = toCopy.entityClassId;
            auxEntityClassId = toCopy.auxEntityClassId;
            aux2EntityClassId = toCopy.aux2EntityClassId;
            currencyType = toCopy.currencyType;
            objective = toCopy.objective;
            position = toCopy.position;
            rotation = toCopy.rotation;
            scale = toCopy.scale;
            scalingModel = toCopy.scalingModel;
            chunkLayerOfUnit = toCopy.chunkLayerOfUnit;
            groupSuffixIndex = toCopy.groupSuffixIndex;
            waveReinforcement = toCopy.waveReinforcement;
        }

        public string entityClassId = string.Empty;
        public string auxEntityClassId = string.Empty;
        public string aux2EntityClassId = string.Empty;
        public CurrencyType currencyType;
        public bool objective;
        public string gameplayTag = string.Empty;
        public FixVec2Wrapper position;
        public FixWrapper rotation;
        public FixVec3Wrapper scale;
        /// <summary>
        /// Null means no scaling model was given; chunkLayerOfUnit uses null the same way.
        /// </summary>
        public CombatEncounterEnemyScalingModel? scalingModel = null;
        public int? chunkLayerOfUnit = null;
        /// <summary>
        /// -1 is the value used when no group suffix index is given.
        /// </summary>
        public int groupSuffixIndex = -1;
        public bool waveReinforcement = false;
        public FixTrans2 worldTransform;
    }

}
