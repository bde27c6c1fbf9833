/*
 * Exercises the scenario, element and music catalogs that the stage opens. In each one the test
 * picks categories and items in an item-selector menu, checks the preview, the text or the ambient
 * sound, and then confirms or returns. After that it checks what the stage was given and the
 * per-stage lists in Scenarios, Elements and Music. Two helpers click by list index or category
 * index and then run frames, so that whatever the click loads is in place before the assertions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrivaNia.Audio;
using PrivaNia.Example;
using PrivaNia.ImmersiveStage;
using PrivaNia.ImmersiveStage.Scenarios;
using PrivaNia.Presentation;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace PrivaNia.Tests.Stage
{
    public class CatalogTests : StageTest
    {
        /// <summary>Clicks the item of the menu's list at that place, and waits for what its selection loads.</summary>
        private static void ClickItem(ItemSelectorMenu menu, int index)
        {
            Person.Click(menu.GetMenuItems().OfType<SelectorItemButton>().First(item => item.isActiveAndEnabled && item.ItemIndex == index).GetComponent<Button>());
            Host.RunFrames(2);
        }

        private static void ClickCategory(CategoryButtonGroup group, int index)
        {
            // The index is the position among the group's buttons. Callers pass an enum value cast
            // to int, so the button order has to follow the enum order.
            Person.Click(group.GetComponentsInChildren<CategoryButton>()[index].GetComponent<Button>());
            Host.Frame();
        }

        [Fact]
        public void TheScenarioCatalogShowsTheDayAndNightScenariosAndConfirmingOneLoadsItAndItsMusicIntoTheStage()
        {
            // Without a scenario in the story, the catalog opens on its default first selection,
            // the forest.
            SaveStory(withScenario: false);
            var catalog = Open<ScenarioCatalogView>(ViewKind.ScenarioCatalog, "FirstStage");
            var menu = Get<ItemSelectorMenu>(catalog, "scenariosMenu");
            var preview = (Get<Image>(catalog, "scenarioPreview"), Get<TMP_Text>(catalog, "scenarioNameText"));
            Person.WaitUntil(() => menu.CurrentSelection != null);
            Assert.Equal(("escenario_bosque", "Bosque"), (preview.Item1.sprite.name, preview.Item2.text));

            ClickCategory(Get<CategoryButtonGroup>(catalog, "scenarioTypeButtonsGroup"), (int)ScenarioType.Night);
            Assert.Equal(("escenario_ciudad", "Ciudad de noche"), (preview.Item1.sprite.name, preview.Item2.text));
            Person.Click(catalog, "randomScenarioButton");
            Host.Frame();
            Assert.Equal(((ScenarioItemData)menu.CurrentSelection).name, preview.Item2.text);
            // After the random pick the test chooses the night category and its first item again,
            // so that the confirmed scenario is known.
            ClickCategory(Get<CategoryButtonGroup>(catalog, "scenarioTypeButtonsGroup"), (int)ScenarioType.Night);
            ClickItem(menu, 0);

            Person.Click(catalog, "selectScenarioButton");
            var stage = Person.WaitFor<ImmersiveStageView>();
            // The wait lets the ambient change to the scenario's music finish its fade.
            Host.RunSeconds(0.6f);
            // StartsWith leaves room for anything appended to the spawned scenario object's name.
            Assert.StartsWith("Ciudad de noche", Get<ScenarioSpawner>(stage, "scenarioSpawner").GetComponentInChildren<Scenario>().name);
            Assert.Equal("musica_grillos", AmbientSoundSceneManager.sceneInstance.GetCurrentAmbient().name);
            Assert.Equal(("Ciudad de noche", "Grillos"), (Scenarios.scenariosPerStage[0].ObjectName, Music.musicPerStage[0].ObjectName));
        }

        [Fact]
        public void TheElementCatalogFiltersByCategoryPreviewsTheSelectionAndConfirmingAddsItToTheStage()
        {
            var stage = OpenStage();
            Person.Click(stage, "addElementsButton");
            var catalog = Person.WaitFor<ElementCatalogView>();
            var menu = Get<ItemSelectorMenu>(catalog, "elementsMenu");
            var categories = Get<CategoryButtonGroup>(catalog, "elementCategoriesButtonsGroup");
            IEnumerable<IMenuItemData> Listed() => Get<List<IMenuItemData>>(menu, "itemsData");

            // The plants category lists exactly two items, so index 1 is the second of them.
            ClickCategory(categories, (int)ElementCategory.Plants);
            Assert.Equal(new[] { "Árbol", "Flor" }, Listed().Select(item => item.GetItemText()));
            ClickItem(menu, 1);
            Assert.Equal(("objeto_flor", "Flor"), (Get<Image>(catalog, "elementPreview").sprite.name, Get<TMP_Text>(catalog, "elementNameText").text));
            // Selecting an element also plays that element's sound.
            Assert.Equal("sonido_flor", AudioSource.PlayedClips.Last().name);
            Person.Click(catalog, "newItemButton");
            Assert.Equal("http://www.contest-site.example/concurso", Application.OpenedUrls.Last());
            Person.Click(catalog, "randomElementButton");
            var category = (ElementCategory)Array.IndexOf(categories.GetComponentsInChildren<CategoryButton>(), Get<CategoryButton>(categories, "selectedButton"));
            // Whichever category the random button picked, the menu must list exactly the content
            // items of that category, in content order.
            Assert.Equal(Content.Items<ElementItemData>().Where(element => element.category == category), Listed());
            ClickCategory(categories, (int)ElementCategory.Plants);
            ClickItem(menu, 1);

            Person.Click(catalog, "selectElementButton");
            stage = Person.WaitFor<ImmersiveStageView>();
            // The new element is appended after the dog that the story already had, and is placed
            // at x = 12, to the right of the dog at x = 10.
            Assert.Equal(new[] { ("objeto_perro", 10f), ("objeto_flor", 12f) }, Get<Transform>(Get<AssetSpawner>(stage, "assetSpawner"), "objectsContainer")
                .GetComponentsInChildren<SpriteRenderer>().Select(r => (r.sprite.name, r.transform.parent.localPosition.x)));

            Person.Click(stage, "addElementsButton");
            // Returning without a selection must leave the saved element list as it was after the
            // confirm above.
            Person.Click(Person.WaitFor<ElementCatalogView>(), "returnButton");
            Person.WaitFor<ImmersiveStageView>();
            Assert.Equal(new[] { "Perro", "Flor" }, Elements.elementsPerStage[0].Select(e => e.ObjectName));
        }

        [Fact]
        public void AnElementFoundThroughTheStorysChangesOpensTheCatalogOnItAndIsReplaced()
        {
            SaveStory();
            // Marks the story's first element as the one found through the story's changes and
            // asks for it to be replaced, so the catalog opens on that element instead of the
            // default.
            Elements.elementAddedThroughChanges = Elements.elementsPerStage[0][0];
            Elements.shouldReplaceFirstElement = true;
            var catalog = Open<ElementCatalogView>(ViewKind.ElementCatalog, "SecondStage");
            var menu = Get<ItemSelectorMenu>(catalog, "elementsMenu");
            Assert.True(Person.WaitUntil(() => Get<TMP_Text>(catalog, "elementNameText").text == "Perro"));

            ClickItem(menu, 1);
            Person.Click(catalog, "selectElementButton");
            // The picked item replaces the first element instead of being added, which leaves a
            // single entry.
            Assert.Equal(new[] { "Gato" }, Elements.elementsPerStage[0].Select(e => e.ObjectName));
        }

        [Fact]
        public void TheMusicCatalogPlaysEachTrackChosenSetsTheStagesMusicOnConfirmAndLeavesItOnReturn()
        {
            var stage = OpenStage();
            var ambient = AmbientSoundSceneManager.sceneInstance;
            // The stage's own music has to be playing before the catalog opens, so that the
            // catalog can be shown not to change it until an item is chosen.
            Assert.True(Person.WaitUntil(() => ambient.GetCurrentAmbient()?.name == "musica_pajaros"));
            Person.Click(stage, "addMusicButton");
            var catalog = Person.WaitFor<MusicCatalogView>();
            var menu = Get<ItemSelectorMenu>(catalog, "musicMenu");
            Assert.True(Person.WaitUntil(() => ambient.GetCurrentAmbient()?.name == "musica_pajaros"));
            Assert.Equal(new[] { "Pájaros", "Grillos", "Olas" }, Get<List<IMenuItemData>>(menu, "itemsData").Select(item => item.GetItemText()));
            Person.Click(menu, "nextButton");
            Host.RunSeconds(0.3f);
            var pages = Get<PageIndicator>(menu, "pageIndicator");
            // Three tracks fill two pages, and after the next button the indicator reads page 2 of
            // 2. The 0.3 s wait lets the page change finish.
            Assert.Equal(("2", "2"), (Get<TMP_Text>(pages, "currentPageText").text, Get<TMP_Text>(pages, "totalPagesText").text));
            ClickItem(menu, 2);
            // Choosing a track plays it at once as the ambient sound, before anything is
            // confirmed.
            Assert.Equal("musica_olas", ambient.GetCurrentAmbient().name);
            Person.Click(catalog, "randomMusicButton");
            Host.RunFrames(2);
            Assert.Same(Content.ContentOf<MusicContentData>((MusicItemData)menu.CurrentSelection).audioClip, ambient.GetCurrentAmbient());

            Person.Click(catalog, "returnButton");
            // Returning plays the stage's saved track again right away, and the saved music for
            // the stage stays the same.
            Assert.Equal("musica_pajaros", AudioSource.PlayedClips.Last().name);
            stage = Person.WaitFor<ImmersiveStageView>();
            Host.RunSeconds(0.6f);
            Assert.Equal(("Pájaros", "musica_pajaros"), (Music.musicPerStage[0].ObjectName, ambient.GetCurrentAmbient().name));

            Person.Click(stage, "addMusicButton");
            catalog = Person.WaitFor<MusicCatalogView>();
            // This time item 1 is chosen and confirmed, so the stage's saved music and its ambient
            // sound both change to it.
            ClickItem(Get<ItemSelectorMenu>(catalog, "musicMenu"), 1);
            Person.Click(catalog, "selectMusicButton");
            Person.WaitFor<ImmersiveStageView>();
            Host.RunSeconds(0.6f);
            Assert.Equal(("Grillos", "musica_grillos"), (Music.musicPerStage[0].ObjectName, ambient.GetCurrentAmbient().name));
        }
    }
}
