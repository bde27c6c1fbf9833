using System;
using System.Linq;
using PrivaNia.CharacterExportTool;
using PrivaNia.ImmersiveStage;
using PrivaNia.Presentation;
using PrivaNia.UI;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace PrivaNia.Example
{
    /// <summary>
    /// The character scenes: the four slots, the character editor (body type buttons, the humanoid
    /// editor's categories, item pages and colours, the previewer's canvas and the capture camera,
    /// the object editor), the character sheets' selector buttons, and the export tool's character
    /// loader, figure selector and photo camera. The layers that the captures render are named here.
    /// </summary>
    public sealed partial class App
    {
        partial void SetUpCharacterScenes()
        {
            LayerMask.SetLayerName(Content.CharacterLayer, "Character");
            LayerMask.SetLayerName(Content.ObjectCharacterLayer, "Object Character Render");
            // The figure controls set themselves up before a view selects a figure as it starts
            // (the export tool does), as the project's script execution order has it.
            Host.ExecutionOrder[typeof(LimbsControlToggle)] = -10;
            Host.ExecutionOrder[typeof(SpriteUIControls)] = -10;

            SetUp<AddCharacterView>(view => Host.Set(view, "storyCharacterElements", new StoryCharacterElement[4]));
            SetUp<CharacterEditorView>(CharacterScenes.Editor);
            SetUp<CharacterSheetsView>(view => Host.Set(view, "characterSelectorButtons", new CharacterSheetSelectorButton[4]));
            SetUp<ExportToolView>(view => CharacterScenes.ExportTool(view, Shared));
        }

        /// <summary>What the character editor's and the export tool's scenes are made of.</summary>
        private static class CharacterScenes
        {
            private static Button NewButton(Transform parent, string name, Action onClick = null)
            {
                var image = Child<Image>(parent, name);
                var button = image.gameObject.AddComponent<Button>();
                button.targetGraphic = image;
                if (onClick != null) button.onClick.AddListener(() => onClick());
                return button;
            }

            private static CharacterColors Palette(string name, int count, float green)
            {
                var palette = ScriptableObject.CreateInstance<CharacterColors>();
                palette.name = name;
                palette.colors = Enumerable.Range(0, count).Select(i => new Color((i + 1f) / count, green, 1f - (i + 1f) / count)).ToArray();
                return palette;
            }

            public static void Editor(CharacterEditorView view)
            {
                var canvas = Child<RectTransform>(view.transform, "Canvas");
                canvas.gameObject.AddComponent<Canvas>();
                var tint = new Material(Shader.Find("PrivaNia/Character Tint")) { name = "Character Tint" };

                Host.Set(view, "bodyTypeButtons", Enumerable.Range(0, (int)BodyType.COUNT).Select(type =>
                    Host.Set(NewButton(canvas, ((BodyType)type).ToString()).gameObject.AddComponent<BodyTypeButton>(), "bodyType", (BodyType)type)).ToArray());

                // The humanoid editor: Skin, Face, Head, Body and Expression, as its category buttons
                // are ordered; the skin and the hair have their colours, heads and bodies are tinted.
                var skin = Palette("Piel", 24, 0.6f);
                var hair = Palette("Pelo", 6, 0.2f);
                var editor = Child<HumanoidCharacterEditor>(canvas, "Humanoid Editor");
                Host.Set(editor, "categoryButtonGroup", StageParts.Categories(editor, "Categories", (int)HumanoidEditorCategory.COUNT));
                Host.Set(editor, "itemSelectorMenu", StageParts.Selector(editor, "Items", 4, tint));
                Host.Set(editor, "colorSelector", Colours(editor.transform, skin.colors.Length));
                Host.Wire(editor);
                // Set once wired, so that the categories without colours keep none.
                EditorCategorySettings Category(bool selector, bool tinted, CharacterColors colours)
                    => new EditorCategorySettings { hasMainSelector = selector, canBeTinted = tinted, standardColors = colours };
                Host.Set(editor, "categoriesSettings", new[]
                {
                    Category(false, false, skin), Category(true, false, null), Category(true, true, hair), Category(true, true, null), Category(true, false, null),
                });
                Host.Set(view, "humanoidCharacterEditor", editor);

                var previewer = Child<CharacterPreviewer>(canvas, "Previewer");
                Host.Set(previewer, "prefabContainer", Child<RectTransform>(previewer.transform, "Character"));
                Host.Set(previewer, "fullCaptureRectTransform", Child<RectTransform>(previewer.transform, "Full Capture"));
                Host.Set(previewer, "headCaptureRectTransform", Child<RectTransform>(previewer.transform, "Head Capture"));
                Host.Set(previewer, "characterBackground", Child<Image>(previewer.transform, "Background"));
                Host.Set(previewer, "skinColors", skin);
                Host.Set(view, "humanoidPreviewer", previewer);
                Host.Set(view, "spriteCapturer", Child<SpriteCapturer>(view.transform, "Capture Camera"));

                Host.Set(view, "objectsMenu", StageParts.Selector(canvas, "Items", 4));
                Host.Set(view, "objectCategoriesButtonsGroup", StageParts.Categories(canvas, "Categories", (int)ElementCategory.COUNT));
                Host.Set(view, "objectCharacterPreview", Child<Image>(canvas, "Object Preview"));
                Host.Set(view, "objectCaptureRectTransform", Child<RectTransform>(canvas, "Object Capture"));
                Host.Set(view, "returnButtons", new[] { NewButton(canvas, "Volver") });
                Host.Set(view, "newItemButtons", new[] { NewButton(canvas, "Nuevos personajes") });

                Host.Set(view, "humanoidHeadsDictionary", Content.HumanoidHeads);
                Host.Set(view, "humanoidFacesDictionary", Content.HumanoidFaces);
                Host.Set(view, "humanoidBodiesDictionary", Content.HumanoidBodies);
            }

            /// <summary>A colour selector with that many colour toggles, one on at a time.</summary>
            private static ColorSelector Colours(Transform parent, int count)
            {
                var selector = Child<ColorSelector>(parent, "Colours");
                var group = selector.gameObject.AddComponent<ToggleGroup>();
                Host.Set(selector, "colorToggles", Enumerable.Range(0, count).Select(i =>
                {
                    var image = Child<Image>(selector.transform, "Colour " + i);
                    var toggle = image.gameObject.AddComponent<Toggle>();
                    toggle.targetGraphic = image;
                    toggle.group = group;
                    return toggle;
                }).ToArray());
                return selector;
            }

            public static void ExportTool(ExportToolView view, Func<Type, Object> shared)
            {
                var spawner = Child<AssetSpawner>(view.transform, "Asset Spawner");
                Host.Set(spawner, "characterPrefab", StageParts.Figure("Personaje", StageObjectType.Character, null));
                Host.Set(spawner, "objectPrefab", StageParts.Figure("Objeto", StageObjectType.Element, Content.Sprite("silueta")));
                Host.Wire(spawner);

                // The character slots select their character, as their face buttons are bound to.
                var loader = Child<ExportToolCharacterLoader>(view.transform, "Character Loader");
                Host.Set(loader, "assetSpawner", spawner);
                Host.Set(loader, "spriteSelector", FigureSelector(view.transform));
                Host.Set(loader, "characterIconButton", new AddCharacterPopUpSlot[4]);
                Host.Set(loader, "expressionButtons", new Button[(int)CharacterExpression.COUNT]);
                Host.Set(loader, "expressionButtonsOutlines", new Outline[(int)CharacterExpression.COUNT]);
                Host.Wire(loader, shared);
                var slots = (AddCharacterPopUpSlot[])Host.Get(loader, "characterIconButton");
                for (int i = 0; i < slots.Length; i++)
                {
                    int slot = i;
                    ((Button)Host.Get(slots[i], "characterFaceButton")).onClick.AddListener(() => loader.SelectCharacter(slot));
                }
                Host.Set(view, "characterLoader", loader);

                // The photo: a camera that renders the characters into a texture, and the buttons that
                // take it, and save or discard it from its preview.
                var photo = Child<TakePhoto>(view.transform, "Photo");
                var camera = Child<Camera>(photo.transform, "Photo Camera");
                camera.targetTexture = new RenderTexture(320, 480, 24);
                Host.Set(photo, "captureCamera", camera);
                Host.Set(photo, "characterLoader", loader);
                Host.Wire(photo);
                var preview = (GameObject)Host.Get(photo, "previewPanel");
                preview.SetActive(false);
                NewButton(photo.transform, "Tomar foto", photo.DownloadButtonClick);
                NewButton(preview.transform, "Guardar", photo.ConfirmDownloadButtonClick);
                NewButton(preview.transform, "Descartar", photo.DiscardButtonClick);
            }

            /// <summary>The figure selector with its handles and the four limb knobs.</summary>
            private static SpriteSelector FigureSelector(Transform parent)
            {
                var selector = Child<SpriteSelector>(parent, "Sprite Selector");
                Host.Set(selector, "uiControls", StageParts.SelectionHandles(parent, selector));
                return Host.Set(selector, "limbsControls", StageParts.LimbKnobs(parent, selector));
            }
        }
    }
}
