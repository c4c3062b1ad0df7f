using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LansaLix;
using LansaLix.Ares;
using LansaLix.EcsEventSystem;
using LansaLix.SharedDataLoader;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Components;
using Xunit;

namespace Ares.Tests
{
    [Collection("ReplayHelper")]
    public class CollectionTests
    {
        private static readonly (string name, string rarity)[] Vestiges =
        {
            ("Ash Blade", "Legendary"), ("Iron Helm", "Legendary"), ("Ashen Ring", "Common"), ("Cloak of Ash", "Legendary"),
            ("ash boots", "Legendary"), ("Ash Belt", "Legendary"), ("Gloves of ASH", "Legendary"),
        };

        private static List<EquipmentData> LoadVestiges()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ares-tests", Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            for (int i = 0; i < Vestiges.Length; i++)
            {
                File.WriteAllText(Path.Combine(folder, $"vestige{i}.json"),
                    $"{{\"type\":\"LansaLix.Ares.EquipmentData\",\"name\":\"v{i}\",\"fields\":{{\"equipmentName\":\"{Vestiges[i].name}\",\"rarity\":\"{Vestiges[i].rarity}\"}}}}");
            }
            var assetLibrary = new AssetLibrary(folder);
            Directory.Delete(folder, true);
            return Enumerable.Range(0, Vestiges.Length).Select(i => { assetLibrary.TryGetData($"vestige{i}", out EquipmentData data); return data; }).ToList();
        }

        /// <summary>
        /// A collection panel of four slots a page, showing the vestiges.
        /// </summary>
        private static CollectionInnerAreaUI BuildPanel(UiKit ui, List<EquipmentData> vestiges)
        {
            CollectionInnerAreaUI panel = ui.Build<CollectionInnerAreaUI>();
            var items = UiKit.Get<List<CollectionItemUI>>(panel, "collectionItems");
            for (int i = 0; i < 4; i++)
            {
                items.Add(ui.Build<CollectionItemUI>());
            }
            UiKit.Get<List<AbilityCollectionItemUI>>(panel, "abilityCollectionItems").Add(ui.Build<AbilityCollectionItemUI>());
            var wrapper = new PlayerCollectionsWrapper();
            wrapper.vestigeWrappers.AddRange(vestiges.Select(vestige => new PlayerCollectionsWrapper.VestigeWrapper(vestige)));
            panel.Initialize(new EntityHandle(1), wrapper, new List<CharacterClassData>(), new ClientAssetDB(), new EventDB(), new LocalizationSystem.State());
            return panel;
        }

        private static string[] ShownNames(CollectionInnerAreaUI panel)
        {
            return UiKit.Get<List<CollectionItemUI>>(panel, "collectionItems")
                .Where(item => item.gameObject.activeSelf)
                .Select(item => ((EquipmentData)item.ItemData).NameKey)
                .ToArray();
        }

        private static void Filter(CollectionInnerAreaUI panel, string searchTerm, RarityType rarity)
        {
            TMP_InputField inputField = UiKit.Get<TMP_InputField>(UiKit.Get<InputFieldContainer>(panel, "textFilterInputFieldContainer"), "inputField");
            inputField.text = searchTerm;
            var rarityTypes = UiKit.Get<List<RarityType>>(panel, "rarityFilterTypes");
            UiKit.Get<ArtemisDropdown>(panel, "rarityFilterDropdown").SetCurrentOption(rarityTypes.IndexOf(rarity));
            ClientTestHost.RunFrames(1);
        }

        [Fact]
        public void ASearchTermAndARarityNarrowTheCollectionAndPageThroughIt()
        {
            using var ui = new UiKit();
            CollectionInnerAreaUI panel = BuildPanel(ui, LoadVestiges());
            ClientTestHost.RunFrames(1);
            Assert.Equal(new[] { "Ash Blade", "Iron Helm", "Ashen Ring", "Cloak of Ash" }, ShownNames(panel));

            Filter(panel, " ASH ", RarityType.Legendary);

            Assert.Equal(new[] { "Ash Blade", "Cloak of Ash", "ash boots", "Ash Belt" }, ShownNames(panel));
            Assert.True(panel.ApplyScreenInput(new InputSignal(GameInputName.RTGeneric)));
            ClientTestHost.RunFrames(1);
            Assert.Equal(new[] { "Gloves of ASH" }, ShownNames(panel));
            Assert.EndsWith("page=2 pages=2", UiKit.Text(UiKit.Get<LocalizeStringEvent>(panel, "paginationLocEvent")));
        }
    }
}
