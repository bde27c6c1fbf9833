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

            /// <summary>An object of the scene with that component, under the parent.</summary>
            private static T Part<T>(Transform parent, string name) where T : Component
            {
                var part = new GameObject(name).AddComponent<T>();
                part.transform.SetParent(parent, false);
                return part;
            }

            private static Button NewButton(Transform parent, string name, Action onClick = null)
            {
                var image = Part<Image>(parent, name);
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
                var canvas = Part<RectTransform>(view.transform, "Canvas");
                canvas.gameObject.AddComponent<Canvas>();
                var tint = new Material(Shader.Find("PrivaNia/Character Tint")) { name = "Character Tint" };

                Host.Set(view, "bodyTypeButtons", Enumerable.Range(0, (int)BodyType.COUNT).Select(type =>
                    Host.Set(NewButton(canvas, ((BodyType)type).ToString()).gameObject.AddComponent<BodyTypeButton>(), "bodyType", (BodyType)type)).ToArray());

                // The humanoid editor: Skin, Face, Head, Body and Expression, as its category buttons
                // are ordered; the skin and the hair have their colours, heads and bodies are tinted.
                var skin = Palette("Piel", 24, 0.6f);
                var hair = Palette("Pelo", 6, 0.2f);
                var editor = Part<HumanoidCharacterEditor>(canvas, "Humanoid Editor");
                Host.Set(editor, "categoryButtonGroup", CategoryButtons(editor.transform, (int)HumanoidEditorCategory.COUNT));
                Host.Set(editor, "itemSelectorMenu", ItemPages(editor.transform, 4, tint));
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

                var previewer = Part<CharacterPreviewer>(canvas, "Previewer");
                Host.Set(previewer, "prefabContainer", Part<RectTransform>(previewer.transform, "Character"));
                Host.Set(previewer, "fullCaptureRectTransform", Part<RectTransform>(previewer.transform, "Full Capture"));
                Host.Set(previewer, "headCaptureRectTransform", Part<RectTransform>(previewer.transform, "Head Capture"));
                Host.Set(previewer, "characterBackground", Part<Image>(previewer.transform, "Background"));
                Host.Set(previewer, "skinColors", skin);
                Host.Set(view, "humanoidPreviewer", previewer);
                Host.Set(view, "spriteCapturer", Part<SpriteCapturer>(view.transform, "Capture Camera"));

                Host.Set(view, "objectsMenu", ItemPages(canvas, 4, null));
                Host.Set(view, "objectCategoriesButtonsGroup", CategoryButtons(canvas, (int)ElementCategory.COUNT));
                Host.Set(view, "objectCharacterPreview", Part<Image>(canvas, "Object Preview"));
                Host.Set(view, "objectCaptureRectTransform", Part<RectTransform>(canvas, "Object Capture"));
                Host.Set(view, "returnButtons", new[] { NewButton(canvas, "Volver") });
                Host.Set(view, "newItemButtons", new[] { NewButton(canvas, "Nuevos personajes") });

                Host.Set(view, "humanoidHeadsDictionary", Content.HumanoidHeads);
                Host.Set(view, "humanoidFacesDictionary", Content.HumanoidFaces);
                Host.Set(view, "humanoidBodiesDictionary", Content.HumanoidBodies);
            }

            /// <summary>A group of category buttons, one per category in order.</summary>
            private static CategoryButtonGroup CategoryButtons(Transform parent, int count)
            {
                var group = Part<CategoryButtonGroup>(parent, "Categories");
                for (int i = 0; i < count; i++)
                    NewButton(group.transform, "Category " + i).gameObject.AddComponent<CategoryButton>();
                return group;
            }

            /// <summary>
            /// A paged item selector whose page holds that many item buttons, each in its placeholder;
            /// with a tint, the items' icons can be tinted.
            /// </summary>
            private static ItemSelectorMenu ItemPages(Transform parent, int itemsPerPage, Material tint)
            {
                var menu = Part<ItemSelectorMenu>(parent, "Items");
                var page = Part<RectTransform>(menu.transform, "Page");
                for (int i = 0; i < itemsPerPage; i++)
                {
                    var slot = Part<RectTransform>(page, "Slot " + i);
                    var item = Host.Wire(NewButton(slot, "Item " + i).gameObject.AddComponent<SelectorItemButton>());
                    if (tint == null) continue;
                    var icon = (Image)Host.Get(item, "itemIcon");
                    icon.material = tint;
                    icon.gameObject.AddComponent<ReplaceSpriteColors>();
                }
                return Host.Wire(Host.Set(menu, "currentPageContainer", page));
            }

            /// <summary>A colour selector with that many colour toggles, one on at a time.</summary>
            private static ColorSelector Colours(Transform parent, int count)
            {
                var selector = Part<ColorSelector>(parent, "Colours");
                var group = selector.gameObject.AddComponent<ToggleGroup>();
                Host.Set(selector, "colorToggles", Enumerable.Range(0, count).Select(i =>
                {
                    var image = Part<Image>(selector.transform, "Colour " + i);
                    var toggle = image.gameObject.AddComponent<Toggle>();
                    toggle.targetGraphic = image;
                    toggle.group = group;
                    return toggle;
                }).ToArray());
                return selector;
            }

            public static void ExportTool(ExportToolView view, Func<Type, Object> shared)
            {
                var spawner = Part<AssetSpawner>(view.transform, "Asset Spawner");
                Host.Set(spawner, "characterPrefab", StageFigure("Personaje", StageObjectType.Character));
                Host.Set(spawner, "objectPrefab", StageFigure("Objeto", StageObjectType.Element));
                Host.Wire(spawner);

                // The character slots select their character, as their face buttons are bound to.
                var loader = Part<ExportToolCharacterLoader>(view.transform, "Character Loader");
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
                var photo = Part<TakePhoto>(view.transform, "Photo");
                var camera = Part<Camera>(photo.transform, "Photo Camera");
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

            /// <summary>
            /// What the stage spawns a figure from, inactive until set up: a character gets its body's
            /// rig as its child, an element shows its sprite in place of the placeholder.
            /// </summary>
            private static GameObject StageFigure(string name, StageObjectType type) => Host.Prefab(name, prefab =>
            {
                prefab.SetActive(false);
                prefab.AddComponent<BoxCollider2D>();
                Host.Set(prefab.AddComponent<SpriteTransformer>(), "objectType", type);
                if (type == StageObjectType.Element)
                    Part<SpriteRenderer>(prefab.transform, "Sprite").sprite = Content.Sprite("silueta");
            });

            /// <summary>The figure selector with its handles and the four limb knobs.</summary>
            private static SpriteSelector FigureSelector(Transform parent)
            {
                var selector = Part<SpriteSelector>(parent, "Sprite Selector");
                var controls = Part<SpriteUIControls>(parent, "Sprite Controls");
                var limbs = Part<LimbsControlToggle>(parent, "Limb Controls");
                Host.Set(selector, "uiControls", controls);
                Host.Set(selector, "limbsControls", limbs);
                Host.Set(controls, "spriteSelector", selector);
                // The handles are UI elements, placed by their RectTransforms.
                var handles = new[]
                {
                    ("topRightControl", typeof(SpriteResizeControl)), ("topLeftControl", typeof(SpriteResizeControl)),
                    ("bottomRightControl", typeof(SpriteResizeControl)), ("bottomLeftControl", typeof(SpriteResizeControl)),
                    ("flipControl", typeof(SpriteFlipControl)), ("rotationControl", typeof(SpriteRotationControl)), ("moveControl", typeof(SpriteMoveControl)),
                };
                foreach (var (field, type) in handles)
                    Host.Set(controls, field, Part<RectTransform>(controls.transform, field).gameObject.AddComponent(type));
                Host.Wire(controls);
                foreach (var name in new[] { "rightHandKnob", "leftHandKnob", "rightFootKnob", "leftFootKnob" })
                {
                    var knob = Part<IkKnob>(limbs.transform, name);
                    knob.gameObject.AddComponent<Image>();
                    var rotation = Part<LimbRotationControl>(knob.transform, "Rotation");
                    Host.Wire(Host.Set(knob.gameObject.AddComponent<LimbControl>(), "rotatorControl", rotation.gameObject));
                    knob.spriteSelector = selector;
                    knob.limbsControlToggle = limbs;
                    knob.limbRotationControl = rotation;
                    knob.limbUIControl = Host.Set(Host.Set(Part<LimbUIControl>(knob.transform, "Limb"), "spriteSelector", selector), "rotationControl", rotation);
                    Host.Wire(knob);
                    Host.Wire(knob.limbUIControl);
                    Host.Wire(rotation);
                    Host.Set(limbs, name, knob);
                }
                return selector;
            }
        }
    }
}
