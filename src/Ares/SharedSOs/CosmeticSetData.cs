/*
 * Groups cosmetics and bundles under one localized set name as two serialized lists. The
 * properties return the lists themselves, so a caller that modifies them changes the shared data.
 */
using System.Collections.Generic;
using LansaLix.SharedDataLoader;
using UnityEngine;

namespace LansaLix.Ares.SharedSOs {
    public sealed class CosmeticSetData : BaseData, IGuid, INameable {
        public string NameKey => this.setName;
        public List<CosmeticData> CosmeticDatas => this.cosmeticDatas;
        public List<CosmeticBundleData> CosmeticBundleDatas => this.cosmeticBundleDatas;

        [LocalizeAttribute(false)]
        [SerializeField]
        private string setName = string.Empty;

        [SerializeField]
        private List<CosmeticData> cosmeticDatas = new List<CosmeticData>();

        [SerializeField]
        private List<CosmeticBundleData> cosmeticBundleDatas = new List<CosmeticBundleData>();
    }
}
