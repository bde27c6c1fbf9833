/*
 * Tests of DatabaseTranslationManager, which turns a story's runtime data into the offline saver's
 * requests and rebuilds it from the saved records, and of the content retriever and reference
 * counts that load and release library assets. The first test builds a character, scenario,
 * element and music the way the editor holds them, saves them through the translator's requests,
 * then rebuilds a StoryData step by step and checks each value. The second checks a stage saved
 * without music. The third loads music items and content through a ContentRetriever, retries a
 * failed load, and follows the load counts as the retriever, the assets manager, a releaser and a
 * story let go.
 */
using System.Collections.Generic;
using System.Linq;
using PrivaNia.Communication.Model;
using PrivaNia.Communication.Requests;
using PrivaNia.Example;
using PrivaNia.Presentation;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;

namespace PrivaNia.Tests.Stories
{
    public class TranslationTests : StoryTest
    {
        /// <summary>
        /// Wraps a library item with its content but leaves its item reference unset.
        /// </summary>
        private static AddressableContent<CT, IT> Loaded<CT, IT>(IT item) where CT : ScriptableObject where IT : ItemData
            => new AddressableContent<CT, IT> { item = item, content = Content.ContentOf<CT>(item) };

        /// <summary>
        /// Leaves the program at its login screen with Ana registered and logged in; her name code
        /// is not needed here.
        /// </summary>
        private void StartSignedIn()
        {
            StartApp();
            Person.WaitFor<LoginView>();
            SignIn("Ana");
        }

        [Fact]
        public void AStorySavedFromItsRuntimeDataIsRebuiltWithItsCharacterStageAndObjective()
        {
            StartSignedIn();
            var saver = Saver;
            var story = Answer<Story>((o, e) => saver.SaveStory("El bosque", -1, o, e));
            // Values differ from defaults and from the first items (second adult head and body,
            // red skin, black hair), so each one proves it survived the round trip.
            var character = new CharacterData
            {
                slotIndex = 0, bodyType = BodyType.Adult, skinColor = Color.red, hairColor = Color.black,
                thumbnailSprite = Content.Sprite("icono"), fullBodySprite = Content.Sprite("cuerpo"),
                head = Loaded<CharacterHeadContentData, CharacterHeadItemData>(Content.Items<CharacterHeadItemData>(BodyType.Adult)[1]),
                face = Loaded<CharacterFaceContentData, CharacterFaceItemData>(Content.Items<CharacterFaceItemData>(BodyType.Adult)[0]),
                body = Loaded<CharacterBodyContentData, CharacterBodyItemData>(Content.Items<CharacterBodyItemData>(BodyType.Adult)[1]),
                expression = Loaded<CharacterExpressionContentData, CharacterExpressionItemData>(Content.Items<CharacterExpressionItemData>()[0]),
            };
            character.sheetData.name = "Ana";
            character.Expressions[0] = CharacterExpression.Sad;
            character.Positions[0] = new Vector3(1, 2, 0);
            // The saved character's request comes from the translator, not from the test's own
            // CharacterRequest.
            var storyCharacter = Answer<StoryCharacter>((o, e) => saver.SaveStoryCharacter(Translation.GetStoryCharacterRequest(character, story.id), story.id, o, e));
            var scenario = new StageScenario { contentObject = Loaded<ScenarioContentData, ScenarioItemData>(Content.Items<ScenarioItemData>()[1]) };
            var element = new StageElement { contentObject = Loaded<ElementContentData, ElementItemData>(Content.Items<ElementItemData>()[2]), Position = new Vector3(4, 5, 0), Flipped = true };
            var music = new StageMusic { contentObject = Loaded<MusicContentData, MusicItemData>(Content.Items<MusicItemData>()[2]) };
            // Only the first of the four character slots is filled, with its saved id in the same
            // slot of the id array. The 3.5 comes back as the camera position's x, giving (3.5, 0,
            // -10) as checked below.
            var request = Translation.GetPhaseRequest(new[] { character, null, null, null }, scenario, new List<StageElement> { element }, music,
                new[] { storyCharacter.id, 0, 0, 0 }, new int[4], story.id, 0, "Había una vez", 3.5f);
            var phase = Answer<Phase>((o, e) => saver.SavePhase(request, o, e));
            var image = Answer<PhaseImage>((o, e) => saver.SavePhaseImage(story.id, phase.id, Png(4, 4), story.id + "_0.png", o, e));
            // The objective saved here is GetStoryObjectiveId(4); the rebuilt data must show
            // achievement 4 as the only one unlocked.
            Done((o, e) => saver.SaveStoryObjective(story.id, Translation.GetStoryObjectiveId(4), o, e));

            // As the main menu opens a story: its base data, its characters, then each saved stage.
            StoryData data = null;
            bool loaded = false;
            Translation.CreateBaseStoryData(Answer<List<Story>>(Loader.GetStories).Single(), created => data = created, Fail);
            Assert.True(Host.RunUntil(() => data != null));
            // Each of the three stages gets four zeroed character slots before the characters and
            // the stage are loaded.
            for (int i = 0; i < 3; i++) data.phaseCharactersIdsPerStage[i] = new int[4];
            // The stage is loaded only from the characters' completion callback, and loaded is set
            // only when the stage finishes.
            Translation.LoadCharactersForStory(data, () => Translation.LoadStoryStageData(data,
                Answer<Phase>((o, e) => Loader.GetPhase(data.stageIds[0], o, e)), () => loaded = true, Fail), Fail);
            Assert.True(Host.RunUntil(() => loaded));

            // Only one stage was saved, so the second stage id stays -1.
            Assert.Equal(("El bosque", phase.id, -1, true), (data.name, data.stageIds[0], data.stageIds[1], data.localAchievementsUnlocked[4]));
            Assert.Equal(1, data.localAchievementsUnlocked.Count(unlocked => unlocked));
            Assert.NotNull(data.thumbnailSprite);
            var rebuilt = data.addedCharacters[0];
            Assert.Equal((storyCharacter.id, "Ana", BodyType.Adult, Color.red, Color.black), (data.storyCharactersIds[0], rebuilt.sheetData.name, rebuilt.bodyType, rebuilt.skinColor, rebuilt.hairColor));
            Assert.Equal(new ItemData[] { character.head.item, character.face.item, character.body.item, character.expression.item },
                new ItemData[] { rebuilt.head.item, rebuilt.face.item, rebuilt.body.item, rebuilt.expression.item });
            Assert.Equal((CharacterExpression.Sad, new Vector3(1, 2, 0)), (rebuilt.Expressions[0], rebuilt.Positions[0]));
            Assert.NotNull(rebuilt.fullBodySprite);
            // Scenario, music and element are matched by ObjectId, since the rebuilt objects are
            // new instances.
            Assert.Equal((scenario.ObjectId, music.ObjectId), (data.stagesScenarios[0].ObjectId, data.stagesMusic[0].ObjectId));
            var rebuiltElement = data.elementsPerStage[0].Single();
            Assert.Equal((element.ObjectId, element.Position, true), (rebuiltElement.ObjectId, rebuiltElement.Position, rebuiltElement.Flipped));
            Assert.Equal(("Había una vez", new Vector3(3.5f, 0, -10), image.id), (data.textsPerStage[0], data.cameraPositions[0], data.stageImageIds[0]));
            Assert.NotNull(data.stageScreenshots[0]);
        }

        [Fact]
        public void AStageSavedWithoutMusicLoadsWithNone()
        {
            StartSignedIn();
            var saver = Saver;
            var story = Answer<Story>((o, e) => saver.SaveStory("El bosque", -1, o, e));
            // The request leaves music_asset_id at its default, so the stage has a scenario and no
            // music.
            var phase = Answer<Phase>((o, e) => saver.SavePhase(new PhaseRequest { story_id = story.id, stage_id = Content.DatabaseId(1) }, o, e));
            var data = new StoryData();
            bool loaded = false;

            Translation.LoadStoryStageData(data, Answer<Phase>((o, e) => Loader.GetPhase(phase.id, o, e)), () => loaded = true, Fail);

            Assert.True(Host.RunUntil(() => loaded));
            // ObjectId 1 matches the id passed to Content.DatabaseId when saving.
            Assert.Equal(1, data.stagesScenarios[0].ObjectId);
            Assert.Null(data.stagesMusic[0]);
        }

        [Fact]
        public void ContentIsLoadedThroughItsReferencesAndReleasedWhenItsLastUserIsGone()
        {
            StartApp();
            var list = App.Shared<MusicItemsDataList>();
            var retriever = new ContentRetriever<MusicItemData, MusicContentData>(list);
            List<MusicItemData> items = null;
            MusicItemData item = null;
            MusicContentData content = null;
            // Items and content arrive through callbacks, so each result is waited for before use.
            retriever.GetItems(loaded => items = loaded, Fail);
            Assert.True(Host.RunUntil(() => items != null));
            retriever.GetItem(list.items[0], loaded => item = loaded, Fail);
            retriever.GetContent(items[0].contentReference, loaded => content = loaded, Fail);
            Assert.True(Host.RunUntil(() => content != null));

            Assert.Equal(Content.Items<MusicItemData>(), items);
            // GetItem on a reference yields the same instance that GetItems listed, not a copy.
            Assert.Same(items[0], item);
            Assert.Same(Content.ContentOf<MusicContentData>(items[0]), content);
            Assert.Same(list.items[2], retriever.GetItemReference(2));

            // A load that failed is let go: asked for again once its asset is there, it loads.
            var later = new AssetReference("pista nueva");
            bool failed = false;
            MusicContentData retried = null;
            retriever.GetContent(later, _ => Fail(), () => failed = true);
            Assert.True(Host.RunUntil(() => failed));
            Addressables.RegisterAsset("pista nueva", content);
            retriever.GetContent(later, loaded => retried = loaded, Fail);
            Assert.True(Host.RunUntil(() => retried != null));

            // A story and a preview use the first track: it stays loaded until the last of them lets it go.
            var story = new StoryData();
            // The story holds the first item in its stage music, and the manager is told twice
            // that the item is in use.
            story.stagesMusic[0] = new StageMusic { contentObject = new AddressableContent<MusicContentData, MusicItemData> { itemReference = list.items[0], item = item, content = content } };
            AddressableAssetsManager.Instance.AddActiveReference(list.items[0]);
            AddressableAssetsManager.Instance.AddActiveReference(list.items[0]);
            retriever.Dispose();
            // The array holds each list item's load count and then the content's: after Dispose
            // only the first item, still in use, keeps its single load.
            Assert.Equal(new[] { 1, 0, 0, 0 }, list.items.Select(r => Addressables.LoadCount(r.AssetGUID)).Append(Addressables.LoadCount(item.contentReference.AssetGUID)));
            var releaser = new RemovedAssetsReleaser();
            // The releaser drops one of the two uses, and the item stays loaded.
            releaser.AddAssetToRemove(list.items[0]);
            releaser.ReleaseRemovedAssets();
            Assert.Equal(1, Addressables.LoadCount(list.items[0].AssetGUID));
            // The story lets go of the last use, and the item's load count falls to zero.
            story.ReleasePreviewedAssets();
            Assert.Equal(0, Addressables.LoadCount(list.items[0].AssetGUID));
        }
    }
}
