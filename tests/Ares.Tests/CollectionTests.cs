/*
 * Tests the collection panel and its search cache. Each panel test loads asset data through
 * TestData and fills the panel's slot lists through UiKit field lookups. It then calls Initialize,
 * sets dropdowns, text or screen input, and advances frames with ClientTestHost before checking
 * which slots are active. The search-cache test calls CollectionSearchCache directly, with no
 * panel. The reveal test checks that input is refused while the end-of-run animation plays.
 */
using System;
using System.Collections.Generic;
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
        /// <summary>
        /// Five Legendary names contain "ash" in mixed case, Iron Helm is Legendary without it, and
        /// Ashen Ring has it but is Common. A text and rarity filter therefore leaves exactly five
        /// matches, which spill onto a second page of four slots.
        /// </summary>
        private static readonly (string name, string rarity)[] Vestiges =
        {
            ("Ash Blade", "Legendary"), ("Iron Helm", "Legendary"), ("Ashen Ring", "Common"), ("Cloak of Ash", "Legendary"),
            ("ash boots", "Legendary"), ("Ash Belt", "Legendary"), ("Gloves of ASH", "Legendary"),
        };

        private static List<EquipmentData> LoadVestiges()
        {
            // Each vestige gets the id "vestige{i}", so the returned list keeps the order of
            // Vestiges, and vestiges[5] is Ash Belt.
            AssetLibrary assetLibrary = TestData.Load(Vestiges.Select((v, i) => ($"vestige{i}", "EquipmentData", (object)new { equipmentName = v.name, rarity = v.rarity })).ToArray());
            return Enumerable.Range(0, Vestiges.Length).Select(i => assetLibrary.Get<EquipmentData>($"vestige{i}")).ToList();
        }

        /// <summary>
        /// A collection panel of four slots a page, showing the vestiges.
        /// </summary>
        private static CollectionInnerAreaUI BuildPanel(UiKit ui, List<EquipmentData> vestiges)
        {
            // Slot lists are private panel fields reached by name through UiKit.Get. Four vestige
            // slots make a page of four. One ability slot is added even though only vestiges are
            // supplied.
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
            // Returns the names of active slots in slot order. It casts ItemData to EquipmentData,
            // so it only fits panels showing vestiges.
            return UiKit.Get<List<CollectionItemUI>>(panel, "collectionItems")
                .Where(item => item.gameObject.activeSelf)
                .Select(item => ((EquipmentData)item.ItemData).NameKey)
                .ToArray();
        }

        private static void Filter(CollectionInnerAreaUI panel, string searchTerm, RarityType rarity)
        {
            // The text is set directly on the input field inside its container. The rarity is
            // chosen by its position in rarityFilterTypes, because the dropdown takes an option
            // index.
            TMP_InputField inputField = UiKit.Get<TMP_InputField>(UiKit.Get<InputFieldContainer>(panel, "textFilterInputFieldContainer"), "inputField");
            inputField.text = searchTerm;
            var rarityTypes = UiKit.Get<List<RarityType>>(panel, "rarityFilterTypes");
            UiKit.Get<ArtemisDropdown>(panel, "rarityFilterDropdown").SetCurrentOption(rarityTypes.IndexOf(rarity));
            // Advances one frame before returning, since callers read the shown slots right after
            // filtering.
            ClientTestHost.RunFrames(1);
        }

        [Fact]
        public void ASearchTermAndARarityNarrowTheCollectionAndPageThroughIt()
        {
            using var ui = new UiKit();
            CollectionInnerAreaUI panel = BuildPanel(ui, LoadVestiges());
            // A frame must pass before the first page is read. With no filter, the first four
            // vestiges show in list order.
            ClientTestHost.RunFrames(1);
            Assert.Equal(new[] { "Ash Blade", "Iron Helm", "Ashen Ring", "Cloak of Ash" }, ShownNames(panel));
            var rarityTypes = UiKit.Get<List<RarityType>>(panel, "rarityFilterTypes");
            // The rarity options hold no duplicates, so IndexOf in Filter picks the one matching
            // option. The default option is A00_None, meaning no rarity filter.
            Assert.Equal(rarityTypes.Distinct(), rarityTypes);
            Assert.Equal(RarityType.A00_None, rarityTypes[UiKit.Get<ArtemisDropdown>(panel, "rarityFilterDropdown").CurrentOptionIndex]);

            // The surrounding spaces must be ignored for "Cloak of Ash" to match. The match must
            // ignore case for "ash boots" and "Gloves of ASH".
            Filter(panel, " ASH ", RarityType.Legendary);

            Assert.Equal(new[] { "Ash Blade", "Cloak of Ash", "ash boots", "Ash Belt" }, ShownNames(panel));
            // RT pages forward, and true reports that the panel handled the input.
            Assert.True(panel.ApplyScreenInput(new InputSignal(GameInputName.RTGeneric)));
            ClientTestHost.RunFrames(1);
            Assert.Equal(new[] { "Gloves of ASH" }, ShownNames(panel));
            // Five matches over four slots give two pages, and the fifth match sits alone on page
            // 2.
            Assert.EndsWith("page=2 pages=2", UiKit.Text(UiKit.Get<LocalizeStringEvent>(panel, "paginationLocEvent")));
        }
    
        [Fact]
        public void InAbilityModeTheClassFilterNarrowsTheAbilitiesAndTheRarityFilterIsOff()
        {
            using var ui = new UiKit();
            AssetLibrary assetLibrary = TestData.Load(
                ("bolt", "AbilityData", new { abilityName = "Bolt", characterClassType = "C01" }),
                ("frost", "AbilityData", new { abilityName = "Frost", characterClassType = "C02" }),
                ("gale", "AbilityData", new { abilityName = "Gale", characterClassType = "C02" }));
            // Two ability slots against three abilities means an unfiltered ability list would
            // need more than one page. The class filter leaves two, which fit one page.
            CollectionInnerAreaUI panel = ui.Build<CollectionInnerAreaUI>();
            var abilityItems = UiKit.Get<List<AbilityCollectionItemUI>>(panel, "abilityCollectionItems");
            abilityItems.Add(ui.Build<AbilityCollectionItemUI>());
            abilityItems.Add(ui.Build<AbilityCollectionItemUI>());
            UiKit.Get<List<CollectionItemUI>>(panel, "collectionItems").Add(ui.Build<CollectionItemUI>());
            var wrapper = new PlayerCollectionsWrapper();
            var localization = new LocalizationSystem.State();
            wrapper.abilityWrappers.AddRange(new[] { "bolt", "frost", "gale" }.Select(guid => new PlayerCollectionsWrapper.AbilityWrapper(assetLibrary.Get<AbilityData>(guid), localization)));
            panel.Initialize(new EntityHandle(1), wrapper, new List<CharacterClassData>(), new ClientAssetDB(), new EventDB(), localization);

            // The Mode value doubles as the mode dropdown's option index.
            UiKit.Get<ArtemisDropdown>(panel, "modeFilterDropdown").SetCurrentOption((int)CollectionInnerAreaUI.Mode.Ability);
            var classTypes = UiKit.Get<List<CharacterClassType>>(panel, "characterClassFilterTypes");
            UiKit.Get<ArtemisDropdown>(panel, "characterClassFilterDropdown").SetCurrentOption(classTypes.IndexOf(CharacterClassType.C02));
            ClientTestHost.RunFrames(1);

            // The starter class is left out of the class filter options.
            Assert.DoesNotContain(CharacterClassType.C06_StarterClass, classTypes);
            Assert.Equal(new[] { "Frost", "Gale" }, abilityItems.Where(item => item.gameObject.activeSelf).Select(item => item.DefaultAbilityItem.AbilityData.NameKey));
            // In ability mode the rarity dropdown is disabled rather than just ignored.
            Assert.Equal(GameUIButton.StateType.Disabled, UiKit.Get<ArtemisDropdown>(panel, "rarityFilterDropdown").State);
        }

        [Fact]
        public void TheSearchCacheMatchesNameDescriptionAndSetsWithoutCaseAndKeepsAnItemsTextUntilCleared()
        {
            var localization = new LocalizationSystem.State();
            AssetLibrary assetLibrary = TestData.Load(
                ("set-help", "HelperData", new { titleKey = "Emberfall Set" }),
                ("set", "VestigeSetData", new { helperData = "set-help" }),
                ("ring", "EquipmentData", new { equipmentName = "Ring", description = "Glows warm", vestigeSetDatas = new[] { "set" } }));
            AssetLibrary renamed = TestData.Load(("ring", "EquipmentData", new { equipmentName = "Band" }));
            var cache = new CollectionSearchCache();
            EquipmentData ring = assetLibrary.Get<EquipmentData>("ring");

            // A term matches the name, the description ("WARM" against "Glows warm") or the title
            // of a linked set, reached through the set's helperData titleKey.
            Assert.True(cache.HasSearchTerm(ring, "ring", localization));
            Assert.True(cache.HasSearchTerm(ring, "WARM", localization));
            Assert.True(cache.HasSearchTerm(ring, "emberfall", localization));
            Assert.False(cache.HasSearchTerm(ring, "frost", localization));

            // A second load under the same "ring" id with a new name. The cache keeps answering
            // from the text it stored for the first ring, so "band" misses until Clear empties it.
            EquipmentData band = renamed.Get<EquipmentData>("ring");
            Assert.False(cache.HasSearchTerm(band, "band", localization));
            cache.Clear();
            Assert.True(cache.HasSearchTerm(band, "band", localization));
        }
    
        [Fact]
        public void TheEndOfRunRevealTurnsToThePagesOfTheMasteredVestigesAndBlocksInputUntilDone()
        {
            using var ui = new UiKit();
            List<EquipmentData> vestiges = LoadVestiges();
            CollectionInnerAreaUI panel = BuildPanel(ui, vestiges);
            ClientTestHost.RunFrames(1);
            // Ash Belt is the sixth vestige, so with four slots a page it sits on page 2, and the
            // reveal must turn there on its own.
            var mastered = new List<EquipmentData> { vestiges[5] };
            bool finished = false;

            // An empty mastered list needs no animation.
            Assert.False(panel.ShouldAnimate(new List<EquipmentData>()));
            Assert.True(panel.ShouldAnimate(mastered));
            panel.Animate(mastered, () => finished = true);

            // While the reveal runs, RT is refused and returns false, so the page cannot be
            // changed mid-animation.
            Assert.False(panel.ApplyScreenInput(new InputSignal(GameInputName.RTGeneric)));
            ClientTestHost.RunUntil(() => finished);
            // Single asserts that exactly one active slot shows Ash Belt once the animation ends.
            CollectionItemUI revealed = UiKit.Get<List<CollectionItemUI>>(panel, "collectionItems").Single(item => item.gameObject.activeSelf && item.ItemData == vestiges[5]);
            Assert.True(UiKit.Get<UnityEngine.UI.Image>(revealed, "masteredEmphasis").gameObject.activeSelf);
            Assert.True(UiKit.Get<UnityEngine.Playables.PlayableDirector>(revealed, "animationDirector").gameObject.activeSelf);
            // After the finish callback fires, the panel accepts input again.
            Assert.True(panel.ApplyScreenInput(new InputSignal(GameInputName.RTGeneric)));
        }
    }
}
