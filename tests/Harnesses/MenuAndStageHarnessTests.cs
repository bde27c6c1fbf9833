/*
 * Builds menu and stage harnesses with minimal, hand-wired components and drives them: an element
 * previewer menu, an item selector menu, tutorial selection by keypad key and a word popup under
 * the mouse. Item<T> makes named item data. Each menu gets its reflected fields set and is wired
 * by Host.Wire before the harness takes it. Logged captures Console output so the tests can check
 * which selection the harness logged.
 */
using System.Linq;
using PrivaNia.Example;
using PrivaNia.ImmersiveStage;
using PrivaNia.ImmersiveStage.Tutorial;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace PrivaNia.Tests.Harnesses
{
    public class MenuAndStageHarnessTests : HarnessTest
    {
        /// <summary>
        /// Makes a ScriptableObject item whose name is what the menus display and log.
        /// </summary>
        private static T Item<T>(string name) where T : ItemData
        {
            var item = ScriptableObject.CreateInstance<T>();
            item.name = name;
            return item;
        }

        [Fact]
        public void ElementPreviewerMenuTestLoadsItsElementsIntoTheMenuAndLogsEachSelection()
        {
            var elements = new[] { "Árbol", "Casa", "Río" }.Select(Item<ElementItemData>).ToList();
            elements.ForEach(e => e.thumbnailSprite = Content.Sprite(e.name));
            ElementPreviewerMenu menu = null;
            Harness<ElementPreviewerMenuTest>(t =>
            {
                menu = new GameObject("Previewer").AddComponent<ElementPreviewerMenu>();
                // One preview element on each side is enough for the menu to wire.
                Host.Set(menu, "previousPreviewElements", new PreviewElement[1]);
                Host.Set(menu, "nextPreviewElements", new PreviewElement[1]);
                Host.Set(t, "previewElementMenu", Host.Wire(menu));
                Host.Set(t, "previewsData", elements);
            });

            // The first frame loads the elements, shows the first one's icon and logs "Árbol".
            Assert.Contains("Text: Árbol", Logged(() => Host.Frame()));
            Assert.Same(elements[0].thumbnailSprite, Get<Image>(Get<PreviewElement>(menu, "mainPreviewElement"), "itemIcon").sprite);
            // The next button moves on after a half-second transition, logging "Casa" and making
            // the second element the selection.
            Assert.Contains("Text: Casa", Logged(() =>
            {
                Person.Click(menu, "nextButton");
                Host.RunSeconds(0.5f);
            }));
            Assert.Same(elements[1], menu.CurrentSelection);
        }

        [Fact]
        public void ItemSelectorMenuTestLoadsItsItemsAndLogsTheOneAPersonPicks()
        {
            // ToList<CharacterItemData> gives the list the base item type that itemsData holds.
            var heads = new[] { "Rizos", "Trenzas" }.Select(Item<CharacterHeadItemData>).ToList<CharacterItemData>();
            ItemSelectorMenu menu = null;
            var buttons = new Button[2];
            Harness<ItemSelectorMenuTest>(t =>
            {
                menu = new GameObject("Selector").AddComponent<ItemSelectorMenu>();
                var page = new GameObject("Page").AddComponent<RectTransform>();
                // The page gets two slots, each with one wired item button inside.
                for (int i = 0; i < buttons.Length; i++)
                {
                    var slot = new GameObject("Slot " + i).transform;
                    slot.SetParent(page);
                    buttons[i] = Host.Wire(new GameObject("Item " + i).AddComponent<SelectorItemButton>()).GetComponent<Button>();
                    buttons[i].transform.SetParent(slot);
                }
                Host.Set(t, "itemSelectorMenu", Host.Wire(Host.Set(menu, "currentPageContainer", page)));
                Host.Set(t, "itemsData", heads);
            });
            Host.Frame();

            // Clicking the second button logs "Trenzas" and makes it the selection.
            Assert.Contains("Text: Trenzas", Logged(() => Person.Click(buttons[1])));
            Assert.Same(heads[1], menu.CurrentSelection);
        }

        [Fact]
        public void TutorialTestStartsTheTutorialOfTheKeypadKeyPressed()
        {
            TutorialControls controls = null;
            Harness<TutorialTest>(t =>
            {
                controls = new GameObject("Tutorials").AddComponent<TutorialControls>();
                foreach (var name in new[] { "Tutorial General", "Tutorial Editar" })
                {
                    var tutorial = new GameObject(name).AddComponent<Tutorial>();
                    tutorial.transform.SetParent(controls.transform);
                    new GameObject("Slide").transform.SetParent(tutorial.transform);
                    // Each tutorial has one slide child and its name set before it is wired.
                    Host.Wire(Host.Set(tutorial, "tutorialName", name));
                }
                Host.Set(t, "tutorialControls", Host.Wire(controls));
            });

            // Keypad 2 starts the second tutorial, "Tutorial Editar", leaving the first inactive
            // and showing the next button.
            Input.TapKey(KeyCode.Keypad2);
            Host.Frame();
            Assert.True(controls.transform.Find("Tutorial Editar").gameObject.activeSelf);
            Assert.False(controls.transform.Find("Tutorial General").gameObject.activeSelf);
            Assert.True(Get<Button>(controls, "nextButton").gameObject.activeSelf);
        }

        [Fact]
        public void WordPopupTestShowsTheWordPopupUnderTheMouseWhenSpaceIsPressed()
        {
            var camera = new GameObject("Main Camera").AddComponent<Camera>();
            camera.tag = "MainCamera";
            // The camera sits at (3, 1, -10), so the mouse's world point is offset from the screen
            // position.
            camera.transform.position = new Vector3(3f, 1f, -10f);
            var controller = Get<WordPopupController>(Harness<WordPopupTest>(), "wordPopupController");
            // The popup's visibility duration is set to 2 seconds before the first frame.
            Get<WordPopupData>(controller, "wordPopupData").wordVisibilityDuration = 2f;
            Host.Frame();

            Input.mousePosition = new Vector3(100f, 50f);
            Input.TapKey(KeyCode.Space);
            Host.Frame();
            var popup = Get<WordPopup>(controller, "wordPopup");
            var mouse = camera.ScreenToWorldPoint(Input.mousePosition);
            Assert.True(popup.gameObject.activeSelf);
            Assert.Equal("Example", Get<TMP_Text>(popup, "textMesh").text);
            // The popup goes to the mouse's world point with z set to 0, and it shows the text
            // "Example".
            Assert.Equal(new Vector3(mouse.x, mouse.y, 0f), popup.transform.position);
        }
    }
}
