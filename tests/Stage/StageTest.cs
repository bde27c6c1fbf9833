using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PrivaNia.Communication.Model;
using PrivaNia.Example;
using PrivaNia.Presentation;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace PrivaNia.Tests.Stage
{
    /// <summary>
    /// A signed-in user's saved story with one character, Ana, on the first stage of the forest
    /// with its birds and a dog, as the main menu hands a story on to the stage's views; the
    /// navigator opens those views as it does in that part of the story's flow.
    /// </summary>
    public abstract class StageTest : Stories.StoryTest
    {
        protected Story Story;
        protected CharacterData Ana;

        protected StoryEdition Edition => App.Shared<StoryEditionData>().data;
        protected StoryCharacters Characters => App.Shared<StoryCharactersData>().data;
        protected StageScenarios Scenarios => App.Shared<StageScenariosData>().data;
        protected StageElements Elements => App.Shared<StageElementsData>().data;
        protected StagesMusic Music => App.Shared<StagesMusicData>().data;

        /// <summary>The story as the main menu hands it on, with the stage's scenario, music and element unless left out.</summary>
        protected void SaveStory(bool withScenario = true)
        {
            StartApp();
            Person.WaitFor<LoginView>();
            string nameCode = SignIn("Ana");
            var saver = Saver;
            Story = Answer<Story>((o, e) => saver.SaveStory("El bosque", -1, o, e));
            var saved = Answer<StoryCharacter>((o, e) => saver.SaveStoryCharacter(CharacterRequest(Story.id, "Ana"), Story.id, o, e));

            App.Shared<UserData>().data = new User { nameCode = nameCode, isFirstStory = true };
            App.Shared<StoryEditionData>().data = new StoryEdition { storyId = Story.id, stageBeingEditedIndex = 0 };
            App.Shared<LocalAchievementsStatusData>().data = new LocalAchievementsStatus();
            App.Shared<StoryTextData>().data = new StoryText { textsPerStage = new[] { "Había una vez un bosque", "", "" } };

            Ana = Humanoid("Ana", CharacterExpression.Sad);
            Ana.Positions[0] = new Vector3(8f, -2f, 0f);
            var characters = new StoryCharacters { phaseCharactersIdsPerStage = new[] { new int[4], new int[4], new int[4] } };
            characters.addedCharacters[0] = Ana;
            characters.storyCharactersIds[0] = saved.id;
            App.Shared<StoryCharactersData>().data = characters;

            App.Shared<StageScenariosData>().data = new StageScenarios();
            App.Shared<StagesMusicData>().data = new StagesMusic();
            App.Shared<StageElementsData>().data = new StageElements();
            if (!withScenario) return;
            Scenarios.scenariosPerStage[0] = new StageScenario { contentObject = Loaded<ScenarioContentData, ScenarioItemData>(App.Shared<ScenarioItemsDataList>(), 0) };
            Scenarios.cameraPositionsPerStage[0] = new Vector3(12f, 0f, -10f);
            Music.musicPerStage[0] = new StageMusic { contentObject = Loaded<MusicContentData, MusicItemData>(App.Shared<MusicItemsDataList>(), 0) };
            Elements.elementsPerStage[0] = new List<StageElement> { new StageElement { contentObject = Loaded<ElementContentData, ElementItemData>(App.Shared<ElementItemsDataList>(), 0), Position = new Vector3(10f, 0f, 0f) } };
        }

        /// <summary>The stage of the saved story, opened as the main menu opens a stage to edit.</summary>
        protected ImmersiveStageView OpenStage()
        {
            SaveStory();
            return Open<ImmersiveStageView>(ViewKind.ImmersiveStage, "FirstImmersiveStage");
        }

        /// <summary>The navigator loads the view as it does in that state of the story's flow.</summary>
        protected T Open<T>(ViewKind kind, string state) where T : MonoBehaviour
        {
            var navigator = App.Navigator;
            Host.Set(navigator, "currentState", Enum.Parse(navigator.GetType().GetNestedType("FlowState", BindingFlags.NonPublic), state));
            navigator.GetType().GetMethod("LoadView", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(ViewKind) }, null)
                .Invoke(navigator, new object[] { kind });
            return Person.WaitFor<T>();
        }

        /// <summary>An item of the library as a catalog loads it, with its content.</summary>
        protected static AddressableContent<TC, TI> Loaded<TC, TI>(ItemList<TI> list, int index) where TC : ScriptableObject where TI : ItemData
        {
            var item = Content.Items<TI>()[index];
            return new AddressableContent<TC, TI> { itemReference = list.items[index], content = Content.ContentOf<TC>(item), item = item };
        }

        /// <summary>
        /// A child's figure of the library's first head, face and body, with its expression for the
        /// first stage. The body's rig, which the library leaves blank, is given a torso, a head and
        /// a face, and a joint and a target for each hand and foot.
        /// </summary>
        protected static CharacterData Humanoid(string name, CharacterExpression expression)
        {
            var body = Content.Items<CharacterBodyItemData>(BodyType.Child)[0];
            Content.ContentOf<CharacterBodyContentData>(body).rigPrefab = Host.Prefab("Rig", rig =>
            {
                var parts = rig.AddComponent<CharacterBody>();
                Part<SpriteRenderer>(rig, "Torso").sprite = Content.Sprite("Torso", 100, 200);
                parts.Head = Part<SpriteRenderer>(rig, "Head");
                parts.Face = Part<SpriteRenderer>(rig, "Face");
                foreach (var limb in new[] { "RightHand", "LeftHand", "RightFoot", "LeftFoot" })
                {
                    var joint = Part<Transform>(rig, limb + "Joint");
                    joint.localPosition = new Vector3(limb.StartsWith("Right") ? 0.4f : -0.4f, limb.EndsWith("Hand") ? 0.2f : -0.9f, 0f);
                    Host.Set(parts, char.ToLower(limb[0]) + limb.Substring(1) + "Joint", joint);
                    Host.Set(parts, char.ToLower(limb[0]) + limb.Substring(1) + "Target", Part<Transform>(joint.gameObject, "Target"));
                }
            });
            var character = new CharacterData
            {
                bodyType = BodyType.Child,
                head = Part<CharacterHeadContentData, CharacterHeadItemData>(Content.Items<CharacterHeadItemData>(BodyType.Child)[0]),
                face = Part<CharacterFaceContentData, CharacterFaceItemData>(Content.Items<CharacterFaceItemData>(BodyType.Child)[0]),
                body = Part<CharacterBodyContentData, CharacterBodyItemData>(body),
                expression = Part<CharacterExpressionContentData, CharacterExpressionItemData>(Content.Items<CharacterExpressionItemData>()[0]),
                thumbnailSprite = Content.Sprite(name),
            };
            character.sheetData.name = name;
            character.Expressions[0] = expression;
            return character;
        }

        private static AddressableContent<TC, TI> Part<TC, TI>(TI item) where TC : ScriptableObject where TI : ItemData
            => new AddressableContent<TC, TI> { content = Content.ContentOf<TC>(item), item = item };

        private static T Part<T>(GameObject parent, string name) where T : Component
        {
            var part = typeof(T) == typeof(Transform) ? (T)(Component)new GameObject(name).transform : new GameObject(name).AddComponent<T>();
            part.transform.SetParent(parent.transform, false);
            return part;
        }

        protected static T Get<T>(object target, string field) => (T)Host.Get(target, field);

        /// <summary>The two points are the same but for rounding.</summary>
        protected static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 0.001f, $"Expected {expected}, got {actual}.");

        /// <summary>The pixel of the screen where the main camera shows a point of the world.</summary>
        protected static Vector2 Screen(Vector3 world) => Camera.main.WorldToScreenPoint(world);

        /// <summary>A click of the mouse at a point of the world, on no part of the screen's interface.</summary>
        protected static void ClickAt(Vector3 world)
        {
            EventSystem.PointerOverObject = null;
            Input.mousePosition = Screen(world);
            Input.TapKey(KeyCode.Mouse0);
            Host.Frame();
        }

        /// <summary>
        /// Presses the mouse on a handle of the interface at one point of the world, moves it to
        /// another over a few frames and lets go.
        /// </summary>
        protected static void Drag(Component handle, Vector3 from, Vector3 to)
        {
            var pointer = new PointerEventData(EventSystem.current) { position = Screen(from) };
            EventSystem.PointerOverObject = handle.gameObject;
            Input.mousePosition = pointer.position;
            Input.PressKey(KeyCode.Mouse0);
            ((IPointerDownHandler)handle).OnPointerDown(pointer);
            Input.mousePosition = Screen(to);
            Host.RunFrames(3);
            Input.ReleaseKey(KeyCode.Mouse0);
            (handle as IPointerUpHandler)?.OnPointerUp(pointer);
            Host.Frame();
            EventSystem.PointerOverObject = null;
        }
    }
}
