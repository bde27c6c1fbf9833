using System.Collections.Generic;
using System.Linq;
using PriraTro.UI;
using PrivaNia.ImmersiveStage;
using PrivaNia.ImmersiveStage.Tutorial;
using PrivaNia.Presentation;
using PrivaNia.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace PrivaNia.Example
{
    /// <summary>
    /// What the scenes of the scenario, element and music catalogs and of the immersive stage hold
    /// besides their views' blank objects: the catalogs' pages of items and category buttons, and
    /// the stage's camera, figures, handles, minimap, menus, pop-ups (the story's with its stage tabs)
    /// and tutorials.
    /// </summary>
    public sealed partial class App
    {
        /// <summary>Items on each page of a catalog.</summary>
        private const int CatalogPageSize = 2;

        /// <summary>The stage's tutorials, in the order their names are known to the tutorial trigger.</summary>
        private static readonly string[] StageTutorials = { "Tutorial Mi Historia", "Tutorial General", "Tutorial Editar", "Tutorial Editar Personaje", "Tutorial Personaje" };

        // Whether the welcome notice and each tutorial were seen: assets that keep it for the run.
        private readonly TutorialStateData welcomeState = ScriptableObject.CreateInstance<TutorialStateData>();
        private readonly Dictionary<string, TutorialStateData> tutorialStates = StageTutorials.ToDictionary(name => name, name => ScriptableObject.CreateInstance<TutorialStateData>());

        partial void SetUpStageScenes()
        {
            SetUp<ScenarioCatalogView>(view =>
            {
                Host.Set(view, "scenariosMenu", StageParts.Selector(view, "Scenarios"));
                Host.Set(view, "scenarioTypeButtonsGroup", StageParts.Categories(view, "Scenario Types", 2));
            });
            SetUp<ElementCatalogView>(view =>
            {
                Host.Set(view, "elementsMenu", StageParts.Selector(view, "Elements"));
                Host.Set(view, "elementCategoriesButtonsGroup", StageParts.Categories(view, "Categories", (int)ElementCategory.COUNT));
            });
            SetUp<MusicCatalogView>(view => Host.Set(view, "musicMenu", StageParts.Selector(view, "Music")));
            SetUp<ImmersiveStageView>(BuildStage);

            // The main menu and the story's summary show the welcome notice again on the next stage.
            SetUp<NavigationView>(view => Host.Set(view, "bigNotificationStateData", welcomeState));
            SetUp<StorySummaryView>(view => Host.Set(view, "bigNotificationState", welcomeState));
        }

        private void BuildStage(ImmersiveStageView view)
        {
            // The camera looks at the scenario from the front and pans within its anchors.
            var camera = (Camera)Host.Get(view, "viewCamera");
            camera.transform.position = new Vector3(0f, 0f, -10f);
            var anchoring = camera.gameObject.AddComponent<CameraAnchoring>();
            var movement = Host.Set(camera.gameObject.AddComponent<CameraMovement>(), "cameraAnchoring", anchoring);
            Host.Set(movement, "cameraMovementSpeed", 10f);
            Host.Set(view, "cameraAnchoring", anchoring);
            Host.Set(view, "cameraFocusing", camera.gameObject.AddComponent<CameraFocusing>());
            var capture = Child<Camera>(camera, "Stage Capture");
            capture.targetTexture = new RenderTexture(192, 108, 24);
            Host.Set(view, "stageCapturer", capture.gameObject.AddComponent<StageScreenCapture>());

            // The minimap: a slider over a background, both of which hand the camera to the slider while pressed.
            var minimap = Child<Slider>(view, "Minimap");
            var minimapControls = minimap.gameObject.AddComponent<MinimapControls>();
            var minimapBackground = Host.Set(Child<MiniMapBackground>(minimap, "Background"), "minimapControls", minimapControls);
            Host.Set(minimapControls, "miniMapBackground", minimapBackground);
            Host.Set(anchoring, "miniMap", minimap);
            Host.Set(view, "miniMap", minimap.gameObject);
            Host.Set(view, "minimapControls", minimapControls);

            // Figures: characters stand at four spawn points, elements where they were placed.
            var spawner = Child<AssetSpawner>(view, "Asset Spawner");
            var characters = Child<Transform>(spawner, "Characters");
            Host.Set(spawner, "charactersContainer", characters);
            Host.Set(spawner, "objectsContainer", Child<Transform>(spawner, "Objects"));
            Host.Set(spawner, "characterSpawnPoints", Enumerable.Range(0, 4).Select(slot =>
            {
                var point = Child<Transform>(characters, "Slot " + slot);
                point.localPosition = new Vector3(6f + 4f * slot, -2f, 0f);
                return point;
            }).ToArray());
            Host.Set(spawner, "characterPrefab", StageParts.Figure("Character", StageObjectType.Character, null));
            Host.Set(spawner, "objectPrefab", StageParts.Figure("Element", StageObjectType.Element, Content.Sprite("Elemento")));
            Host.Set(view, "assetSpawner", spawner);

            // Clicking a figure (on the default layer) selects it and shows the handles of the
            // selection and of its limbs; a click on the interface's layer clears the selection.
            var selector = Child<SpriteSelector>(view, "Sprite Selector");
            Host.Set(selector, "hitLayers", (LayerMask)(1 << 0 | 1 << LayerMask.NameToLayer("UI")));
            Host.Set(selector, "UILayer", (LayerMask)(1 << LayerMask.NameToLayer("UI")));
            Host.Set(selector, "maxClickHoldTime", 0.3f);
            Host.Set(selector, "foregroundSpritesAlpha", 0.4f);
            Host.Set(selector, "uiControls", StageParts.SelectionHandles(view, selector));
            Host.Set(selector, "limbsControls", StageParts.LimbKnobs(view, selector));
            Host.Set(view, "spriteSelector", selector);

            // The pop-ups: the characters' slots, the story's texts with their words, and the words found on the scenario.
            var charactersPopUp = Host.Set(Child<AddCharacterPopUp>(view, "Characters Pop-up"), "characterSlots", new AddCharacterPopUpSlot[4]);
            Host.Set(view, "addCharacterPopUp", Host.Wire(Host.Set(charactersPopUp, "expressionPanelArrows", new GameObject[4])));
            var word = Host.Prefab("Word", prefab => Child<TMP_Text>(prefab.AddComponent<RectTransform>(), "Text"));
            var story = StageParts.StageTabs(Host.Set(Child<MyStoryPopupView>(view, "My Story"), "wordChipPrefab", word));
            Host.Set(view, "myStoryPopupView", Host.Wire(story, Shared));
            var placeholders = ScriptableObject.CreateInstance<MyStoryPopUpData>();
            placeholders.stagePlaceholderTexts = new[] { "Había una vez...", "Pero un día...", "Y al final..." }.Select(text => new TextAsset(text)).ToArray();
            Host.Set(view, "myStoryPopUpData", placeholders);
            var wordPopups = Child<WordPopupController>(view, "Word Pop-ups");
            var wordPopup = Child<WordPopup>(wordPopups, "Word Pop-up");
            Host.Set(wordPopup, "textMesh", Child<TMP_Text>(wordPopup, "Text"));
            wordPopup.gameObject.SetActive(false);
            Host.Set(wordPopups, "wordPopup", wordPopup);
            var wordTiming = ScriptableObject.CreateInstance<WordPopupData>();
            (wordTiming.wordVisibilityDuration, wordTiming.wordFadeInDuration, wordTiming.wordFadeOutDuration, wordTiming.wordUpwardsSpeed, wordTiming.wordSpawnCooldown) = (2f, 0.5f, 0.5f, 0.2f, 5f);
            Host.Set(wordPopups, "wordPopupData", wordTiming);
            Host.Set(wordPopups, "removeAfterShowing", true);
            Host.Set(view, "wordPopupController", wordPopups);

            // The finish button is off while a figure is selected.
            var finish = Child<Button>(view, "Finish");
            Host.Set(Host.Set(finish.gameObject.AddComponent<EndButtonDisabler>(), "spriteSelector", selector), "immersiveStageView", view);
            Host.Set(view, "finishButton", finish);

            // The tutorials, each with its slides, and the welcome notice that leads into them.
            var tutorials = Child<TutorialControls>(view, "Tutorials");
            foreach (var name in StageTutorials)
            {
                var tutorial = Child<Tutorial>(tutorials, name);
                Host.Set(tutorial, "tutorialName", name);
                Host.Set(tutorial, "stateData", tutorialStates[name]);
                for (int slide = 0; slide < 2; slide++) Child<RectTransform>(tutorial, "Slide " + slide);
            }
            Host.Set(tutorials, "nextButton", Child<Button>(tutorials, "Next"));
            // The general tutorial's first balloon points at the finish button.
            var balloon = Child<TutorialBalloonPositioner>(tutorials.transform.Find("Tutorial General/Slide 0"), "Balloon");
            Child<RectTransform>(balloon, "Tail").localPosition = new Vector3(-50f, 0f, 0f);
            Host.Set(balloon, "target", finish.transform);

            var trigger = Child<ImmersiveStageTutorialTrigger>(view, "Tutorial Trigger");
            Host.Set(trigger, "tutorialControls", tutorials);
            Host.Set(trigger, "bigNotificationState", welcomeState);
            Host.Set(trigger, "view", view);
            Host.Set(trigger, "stageStartTexts", Shared<StagesInfoData>().stageTitles.Select((title, stage) =>
            {
                var welcome = ScriptableObject.CreateInstance<HelpData>();
                (welcome.title, welcome.text, welcome.stage, welcome.audio) = (title, "Te damos la bienvenida a la etapa " + (stage + 1) + ".", stage, Content.Clip("bienvenida_etapa" + (stage + 1), 1f));
                return welcome;
            }).ToArray());
            Host.Wire(trigger, Shared);

            // What joins the stage's parts: a selection stops the camera and blurs the rest, and
            // words pop up only while nothing is selected and no tutorial runs.
            var leftMenuButton = Child<Toggle>(view, "Left Menu Button");
            var cleanButton = Child<Button>(view, "Clean Stage");
            Host.Set(view, "leftButton", leftMenuButton);
            Host.Set(view, "cleanStageButton", cleanButton);
            // The menus' toggles open and close them, the right one with the story's pop-up and its close button.
            var leftMenu = Child<RectTransform>(view, "Left Menu").gameObject;
            leftMenuButton.onValueChanged.AddListener(leftMenu.SetActive);
            Host.Set(view, "leftMenu", leftMenu);
            var rightMenuButton = Child<Toggle>(view, "Right Menu Button");
            var rightMenu = Child<RectTransform>(view, "Right Menu").gameObject;
            var closeRightMenu = Child<Button>(view, "Close Right Menu");
            foreach (var shown in new[] { rightMenu, story.gameObject, closeRightMenu.gameObject })
                rightMenuButton.onValueChanged.AddListener(shown.SetActive);
            Host.Set(view, "rightButton", rightMenuButton);
            Host.Set(view, "rightMenu", rightMenu);
            Host.Set(view, "closeRightMenuAndStoryPopup", closeRightMenu);
            var blur = Child<Blur>(view, "Blur");
            blur.gameObject.AddComponent<SpriteRenderer>();
            blur.gameObject.SetActive(false);
            var mediator = Child<ImmersiveStageMediator>(view, "Mediator");
            foreach (var (field, value) in new (string, object)[] { ("wordPopupController", wordPopups), ("spriteSelector", selector), ("blurEffect", blur),
                         ("tutorialControls", tutorials), ("workAreaButton", leftMenuButton), ("cameraMovement", movement), ("cleanButton", cleanButton) })
                Host.Set(mediator, field, value);
        }

        /// <summary>The parts the catalogs and the stage are made of.</summary>
        private static class StageParts
        {
            /// <summary>
            /// The story pop-up's stage tabs, one on at a time, each showing its panel with the
            /// stage's text; the fourth panel is left hidden.
            /// </summary>
            public static MyStoryPopupView StageTabs(MyStoryPopupView story)
            {
                var tabs = Child<TabbedView>(story, "Stage Tabs");
                var panels = Enumerable.Range(0, 4).Select(i => Child<RectTransform>(story, "Panel " + i).gameObject).ToArray();
                var toggles = new Toggle[3];
                var fields = new TMP_InputField[3];
                var placeholders = new TMP_Text[3];
                for (int i = 0; i < 3; i++)
                {
                    toggles[i] = Child<Toggle>(tabs, "Stage " + (i + 1));
                    toggles[i].group = tabs.GetComponent<ToggleGroup>();
                    fields[i] = Child<TMP_InputField>(panels[i].transform, "Text");
                    placeholders[i] = Child<TMP_Text>(fields[i], "Placeholder");
                }
                Host.Set(tabs, "tabAssociations", Enumerable.Range(0, 3).Select(i => new TabAssociation { toggle = toggles[i], panel = panels[i] }).ToArray());
                Host.Set(story, "stageTabToggles", toggles);
                Host.Set(story, "tabPanels", panels);
                Host.Set(story, "storyInputFields", fields);
                return Host.Set(story, "storyPlaceholderTexts", placeholders);
            }

            /// <summary>
            /// A menu that pages through its items, that many at a time, and marks the one selected;
            /// with a tint, the items' icons can be tinted.
            /// </summary>
            public static ItemSelectorMenu Selector(Component parent, string name, int itemsPerPage = CatalogPageSize, Material tint = null)
            {
                var menu = Child<ItemSelectorMenu>(parent, name);
                var page = Child<RectTransform>(menu, "Page");
                for (int i = 0; i < itemsPerPage; i++)
                {
                    var item = Host.Wire(Child<SelectorItemButton>(Child<RectTransform>(page, "Slot " + i), "Item"));
                    if (tint == null) continue;
                    var icon = (Image)Host.Get(item, "itemIcon");
                    icon.material = tint;
                    icon.gameObject.AddComponent<ReplaceSpriteColors>();
                }
                Host.Set(menu, "currentPageContainer", page);
                return Host.Wire(menu);
            }

            /// <summary>A group of category buttons, one selected at a time.</summary>
            public static CategoryButtonGroup Categories(Component parent, string name, int count)
            {
                var group = Child<CategoryButtonGroup>(parent, name);
                for (int i = 0; i < count; i++)
                {
                    var button = Child<Image>(group, "Category " + i).gameObject;
                    Host.Wire(button.AddComponent<CategoryButton>());
                }
                return group;
            }

            /// <summary>A figure waiting for its art: inactive until the spawner dresses it.</summary>
            public static GameObject Figure(string name, StageObjectType type, Sprite placeholder)
            {
                return Host.Prefab(name, prefab =>
                {
                    prefab.SetActive(false);
                    prefab.AddComponent<SortingGroup>();
                    prefab.AddComponent<BoxCollider2D>();
                    Host.Set(prefab.AddComponent<SpriteTransformer>(), "objectType", type);
                    if (placeholder != null) Child<SpriteRenderer>(prefab.transform, "Sprite").sprite = placeholder;
                });
            }

            /// <summary>The handles around the selected figure: resize at its corners, rotate, flip and move.</summary>
            public static SpriteUIControls SelectionHandles(Component view, SpriteSelector selector)
            {
                var handles = Child<SpriteUIControls>(view, "Selection Handles");
                foreach (var corner in new[] { "topRight", "topLeft", "bottomRight", "bottomLeft" })
                    Host.Set(handles, corner + "Control", Child<RectTransform>(handles, corner).gameObject.AddComponent<SpriteResizeControl>());
                Host.Set(handles, "flipControl", Child<RectTransform>(handles, "Flip").gameObject.AddComponent<SpriteFlipControl>());
                Host.Set(handles, "rotationControl", Child<RectTransform>(handles, "Rotate").gameObject.AddComponent<SpriteRotationControl>());
                Host.Set(handles, "rotationControlOffset", new Vector3(-30f, 30f, 0f));
                Host.Set(handles, "flipControlOffset", new Vector3(30f, 30f, 0f));
                Host.Set(handles, "moveControl", Child<RectTransform>(handles, "Move").gameObject.AddComponent<SpriteMoveControl>());
                Host.Set(handles, "selectionOutline", Child<Image>(handles, "Outline"));
                return Host.Set(handles, "spriteSelector", selector);
            }

            /// <summary>A knob on each hand and foot that drags its target, with a handle that turns it.</summary>
            public static LimbsControlToggle LimbKnobs(Component view, SpriteSelector selector)
            {
                var toggle = Child<LimbsControlToggle>(view, "Limb Knobs");
                foreach (var limb in new[] { "rightHand", "leftHand", "rightFoot", "leftFoot" })
                {
                    var knob = Child<Image>(toggle, limb).gameObject;
                    var turn = Child<LimbRotationControl>(knob.transform, "Turn");
                    var turner = Host.Set(Host.Set(turn.gameObject.AddComponent<LimbUIControl>(), "rotationControl", turn), "spriteSelector", selector);
                    Host.Set(knob.AddComponent<LimbControl>(), "rotatorControl", turn.gameObject);
                    var ik = knob.AddComponent<IkKnob>();
                    (ik.spriteSelector, ik.limbRotationControl, ik.limbUIControl, ik.limbsControlToggle) = (selector, turn, turner, toggle);
                    Host.Set(toggle, limb + "Knob", ik);
                }
                return toggle;
            }
        }
    }
}
