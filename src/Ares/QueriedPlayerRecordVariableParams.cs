/*
 * Bundles the parameters a player record query can use: the query type, plus references to a stat,
 * a quest and objective index, a season and slice, a stage, composite conditions, an encounter, a
 * quest set and its container, villains, a class and a status effect. Which fields a given query
 * type uses is not decided here; each field is simply stored.
 */
using System.Collections.Generic;
using LansaLix.Ares.WorldGen;
using UnityEngine;
using LansaLix.Ares.SharedSOs;

namespace LansaLix.Ares
{
    [System.Serializable]
    public class QueriedPlayerRecordVariableParams
    {
        [SerializeField]
        private QueriedPlayerRecordQueryType queryType;
        
        public QueriedPlayerRecordQueryType QueryType
        {
            get { return queryType; }
            // Getters read the field directly. Every setter in this type passes its field by ref
            // to EditorOnlySetter.Set, which carries out the write.
            set { EditorOnlySetter.Set(ref queryType, value); }
        }

        [SerializeField]
        private StatData statData;
        
        public StatData StatData
        {
            get { return statData; }
            set { EditorOnlySetter.Set(ref statData, value); }
        }
        
        [SerializeField]
        private QuestData questData;
        
        public QuestData QuestData
        {
            get { return questData; }
            set { EditorOnlySetter.Set(ref questData, value); }
        }
        
        [SerializeField]
        private int questObjectiveIndex = -1;
        
        public int QuestObjectiveIndex
        {
            get { return questObjectiveIndex; }
            set { EditorOnlySetter.Set(ref questObjectiveIndex, value); }
        }

        [SerializeField]
        private SeasonData seasonData;
        public SeasonData SeasonData
        {
            get { return seasonData; }
            set { EditorOnlySetter.Set(ref seasonData, value); }
        }
        
        [SerializeField]
        private SeasonSliceData seasonSliceData;
        public SeasonSliceData SeasonSliceData
        {
            get { return seasonSliceData; }
            set { EditorOnlySetter.Set(ref seasonSliceData, value); }
        }
        
        [SerializeField]
        private bool seasonSliceWasEverActiveThisSeason;
        public bool SeasonSliceWasEverActiveThisSeason
        {
            get { return seasonSliceWasEverActiveThisSeason; }
            set { EditorOnlySetter.Set(ref seasonSliceWasEverActiveThisSeason, value); }
        }

        [SerializeField]
        private Stage stageData;
        public Stage StageData
        {
            get { return stageData; }
            set { EditorOnlySetter.Set(ref stageData, value); }
        }

        /// <summary>
        /// Nests the all-true, one-true and all-false condition lists, giving composite queries
        /// their own condition groups.
        /// </summary>
        [SerializeField]
        private CompositePlayerRecordData compositeData;
        public CompositePlayerRecordData CompositeData
        {
            get { return compositeData; }
            set { EditorOnlySetter.Set(ref compositeData, value); }
        }

        [SerializeField]
        private CombatEncounter encounterData;
        public CombatEncounter EncounterData
        {
            get { return encounterData; }
            set { EditorOnlySetter.Set(ref encounterData, value); }
        }

        [SerializeField]
        private QuestSetData questSetData;
        public QuestSetData QuestSetData
        {
            get { return questSetData; }
            set { EditorOnlySetter.Set(ref questSetData, value); }
        }

        [SerializeField]
        private QuestSetContainerData questSetContainerData;
        public QuestSetContainerData QuestSetContainerData
        {
            get { return questSetContainerData; }
            set { EditorOnlySetter.Set(ref questSetContainerData, value); }
        }

        [SerializeField]
        private List<VillainData> villainDatas = new List<VillainData>();
        /// <summary>
        /// Unlike the other properties, this returns the list object itself. Callers can add or
        /// remove villains through it without going through the setter.
        /// </summary>
        public List<VillainData> VillainDatas
        {
            get { return villainDatas; }
            set { EditorOnlySetter.Set(ref villainDatas, value); }
        }

        [SerializeField]
        private CharacterClassData classData;
        public CharacterClassData ClassData
        {
            get { return classData; }
            set { EditorOnlySetter.Set(ref classData, value); }
        }
        
        [SerializeField]
        private StatusEffectData statusEffectData;
        public StatusEffectData StatusEffectData
        {
            get { return statusEffectData; }
            set { EditorOnlySetter.Set(ref statusEffectData, value); }
        }
    }
}
