/*
 * Holds the serialized pools of stage mutators, villains, character classes, trinkets and stage
 * books used for daily challenge generation. Each property returns the live list, so a caller's
 * changes affect every other reader of this asset.
 */
using System.Collections.Generic;
using LansaLix.SharedDataLoader;
using UnityEngine;

namespace LansaLix.Ares.SharedSOs {
    public sealed class DailyChallengeGenerationData : BaseData {
        public List<StageMutatorData> StageMutatorDatas => this.stageMutatorDatas;
        public List<VillainData> VillainDatas => this.villainDatas;
        public List<CharacterClassData> CharacterClassDatas => this.characterClassDatas;
        public List<TrinketData> TrinketDatas => this.trinketDatas;
        public List<StageBookData> StageBookDatas => this.stageBookDatas;

        [SerializeField]
        private List<StageMutatorData> stageMutatorDatas = new List<StageMutatorData>();

        [SerializeField]
        private List<VillainData> villainDatas = new List<VillainData>();

        [SerializeField]
        private List<CharacterClassData> characterClassDatas = new List<CharacterClassData>();

        [SerializeField]
        private List<TrinketData> trinketDatas = new List<TrinketData>();

        [SerializeField]
        private List<StageBookData> stageBookDatas = new List<StageBookData>();
    }
}
