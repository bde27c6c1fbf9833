using System;
using System.Collections.Generic;
using System.Linq;
using PrivaNia.Audio;
using PrivaNia.Example;
using PrivaNia.ImmersiveStage;
using PrivaNia.ImmersiveStage.Scenarios;
using PrivaNia.Presentation;
using PrivaNia.UI;
using TMPro;
using UnityEngine;
using Xunit;

namespace PrivaNia.Tests.Stage
{
    public class StageEditorTests : StageTest
    {
        [Fact]
        public void TheStageOpensWithItsScenarioCameraFiguresMusicTextAndWordsAndFinishingSavesThePosesAndTheScreenshot()
        {
            SaveStory();
            App.Shared<FoundWordsData>().AddWord("río");
            var stage = Open<ImmersiveStageView>(ViewKind.ImmersiveStage, "FirstImmersiveStage");

            var scenario = Get<ScenarioSpawner>(stage, "scenarioSpawner").GetComponentInChildren<Scenario>();
            Assert.StartsWith("Bosque", scenario.name);
            Assert.Equal(new Vector3(12f, 0f, -10f), Camera.main.transform.position);
            var figures = Get<AssetSpawner>(stage, "assetSpawner").GetComponentsInChildren<SpriteTransformer>();
            var ana = figures.Single(f => f.GetComponentInChildren<CharacterBody>());
            Assert.Equal(new Vector3(8f, -2f, 0f), ana.transform.localPosition);
            Assert.Equal(Content.ContentOf<CharacterFaceContentData>(Ana.face.item).facialExpressions[(int)CharacterExpression.Sad], ana.GetComponentInChildren<CharacterBody>().Face.sprite);
            Assert.Equal(("objeto_perro", new Vector3(10f, 0f, 0f)), figures.Where(f => f != ana).Select(f => (f.GetComponentInChildren<SpriteRenderer>().sprite.name, f.transform.localPosition)).Single());
            Host.RunSeconds(0.6f);
            Assert.Equal("musica_pajaros", AmbientSoundSceneManager.sceneInstance.GetCurrentAmbient().name);
            var story = Get<MyStoryPopupView>(stage, "myStoryPopupView");
            Assert.Equal("Había una vez un bosque", Get<TMP_InputField[]>(story, "storyInputFields")[0].text);
            Assert.Equal(new[] { "río" }, Get<Transform>(story, "wordListContainer").GetComponentsInChildren<TMP_Text>(true).Select(chip => chip.text));
            Assert.Equal(new[] { "árbol" }, Get<List<WordPopupPosition>>(Get<WordPopupController>(stage, "wordPopupController"), "popupPositions").Select(spot => spot.GetWord()));

            ana.transform.localPosition = new Vector3(9f, -2f, 0f);
            Person.Click(stage, "finishButton");
            Assert.Equal(new Vector3(9f, -2f, 0f), Characters.addedCharacters[0].Positions[0]);
            Assert.NotNull(Scenarios.stageScreenshotsPerStage[0]);
            Assert.Equal(ViewKind.StageSummary, History.First());
        }

        [Fact]
        public void ReturningAsksForConfirmationAndDiscardsTheStagesChanges()
        {
            var stage = OpenStage();
            var input = Characters;
            Get<AssetSpawner>(stage, "assetSpawner").GetComponentInChildren<CharacterBody>().transform.parent.localPosition = new Vector3(9f, -2f, 0f);

            Person.Click(stage, "returnButton");
            Person.Click(Person.WaitFor<ConfirmationScreenView>(), "acceptButton");
            Person.WaitFor<LoginView>();
            Assert.Same(input, Characters);
            Assert.Null(Characters.addedCharacters[0].Positions[0]);
            Assert.Equal(new[] { ViewKind.Login }, History);
        }

        [Fact]
        public void EachButtonOfTheStageEndsItWithItsMessage()
        {
            SaveStory();
            Edition.linkedActivityId = 1;
            var stage = Open<ImmersiveStageView>(ViewKind.ImmersiveStage, "FirstImmersiveStage");
            var slots = Get<AddCharacterPopUpSlot[]>(Get<AddCharacterPopUp>(stage, "addCharacterPopUp"), "characterSlots");
            Person.Click(stage, "helpButton");
            Assert.Equal(ViewKind.Help, History.First());

            // The navigator leaves the stage at its first message; the others are heard by the test alone.
            var messages = new List<Enum>();
            Host.Set(stage, "OnFinished", (Action<Enum>)messages.Add);
            foreach (var button in new[] { "changeScenarioButton", "addMusicButton", "addElementsButton" })
                Person.Click(stage, button);
            Person.Click(slots[1], "addNewButton");
            Person.Click(slots[0], "editCharacterButton");
            foreach (var button in new[] { "characterSheetsButton", "activityButton", "achievementsButton" })
                Person.Click(stage, button);

            Assert.Equal(new Enum[] { ImmersiveStageEndMessage.SelectedChangeScenario, ImmersiveStageEndMessage.SelectedAddMusic,
                ImmersiveStageEndMessage.SelectedAddElement, ImmersiveStageEndMessage.SelectedAddCharacter, ImmersiveStageEndMessage.SelectedEditCharacter,
                ImmersiveStageEndMessage.SelectedShowCharactersSheets, ImmersiveStageEndMessage.SelectedShowActivity, ImmersiveStageEndMessage.SelectedShowAchievements }, messages);
        }
    }
}
