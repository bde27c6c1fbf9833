/*
 * Checks that the immersive stage opens with the scenario, camera, figures, expression, music,
 * text and words taken from the saved story, and that finishing stores the edited poses and a
 * screenshot before moving on to the summary. Also checks that returning discards the changes
 * after a confirmation, and that each navigation button opens its view. History is read newest
 * first.
 */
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
            // A word added before opening has to appear in the story panel's word list, next to
            // the stage's own popup word.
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
            // The wait lets the scenario's ambient music fade in before it is checked.
            Host.RunSeconds(0.6f);
            Assert.Equal("musica_pajaros", AmbientSoundSceneManager.sceneInstance.GetCurrentAmbient().name);
            var story = Get<MyStoryPopupView>(stage, "myStoryPopupView");
            Assert.Equal("Había una vez un bosque", Get<TMP_InputField[]>(story, "storyInputFields")[0].text);
            Assert.Equal(new[] { "río" }, Get<Transform>(story, "wordListContainer").GetComponentsInChildren<TMP_Text>(true).Select(chip => chip.text));
            Assert.Equal(new[] { "árbol" }, Get<List<WordPopupPosition>>(Get<WordPopupController>(stage, "wordPopupController"), "popupPositions").Select(spot => spot.GetWord()));

            ana.transform.localPosition = new Vector3(9f, -2f, 0f);
            Person.Click(stage, "finishButton");
            // Only finishing copies the figure's moved position into the character data.
            Assert.Equal(new Vector3(9f, -2f, 0f), Characters.addedCharacters[0].Positions[0]);
            Assert.NotNull(Scenarios.stageScreenshotsPerStage[0]);
            // The first entry of History is the view opened last.
            Assert.Equal(ViewKind.StageSummary, History.First());
        }

        [Fact]
        public void ReturningAsksForConfirmationAndDiscardsTheStagesChanges()
        {
            var stage = OpenStage();
            var input = Characters;
            // A figure is moved on screen without finishing, so the return can be shown to discard
            // the move.
            Get<AssetSpawner>(stage, "assetSpawner").GetComponentInChildren<CharacterBody>().transform.parent.localPosition = new Vector3(9f, -2f, 0f);

            Person.Click(stage, "returnButton");
            Person.Click(Person.WaitFor<ConfirmationScreenView>(), "acceptButton");
            Person.WaitFor<LoginView>();
            // The same Characters object is kept, and its first stage position is still unset
            // after returning.
            Assert.Same(input, Characters);
            Assert.Null(Characters.addedCharacters[0].Positions[0]);
            Assert.Equal(new[] { ViewKind.Login }, History);
        }

        [Fact]
        public void TheStagesHelpScenarioCharacterActivityAndAchievementsButtonsOpenTheirViews()
        {
            SaveStory();
            // A linked activity gives the activity button something to open.
            Edition.linkedActivityId = 1;
            var opened = new List<ViewKind>();
            void Leave(Action<ImmersiveStageView> click)
            {
                // Each click starts from a freshly opened stage. The view it opens is recorded,
                // and the test waits for the stage to be destroyed before the next round.
                click(Open<ImmersiveStageView>(ViewKind.ImmersiveStage, "FirstImmersiveStage"));
                opened.Add(History.First());
                Person.WaitUntil(() => UnityEngine.Object.FindObjectOfType<ImmersiveStageView>() == null);
            }
            AddCharacterPopUpSlot Slot(ImmersiveStageView stage, int index) => Get<AddCharacterPopUpSlot[]>(Get<AddCharacterPopUp>(stage, "addCharacterPopUp"), "characterSlots")[index];

            foreach (var button in new[] { "helpButton", "changeScenarioButton", "characterSheetsButton", "activityButton", "achievementsButton" })
                Leave(stage => Person.Click(stage, button));
            // Slot 1 is empty, so it offers to add a character. Slot 0 holds a character, so it
            // offers to edit it, and both lead to the character editor.
            Leave(stage => Person.Click(Slot(stage, 1), "addNewButton"));
            Leave(stage => Person.Click(Slot(stage, 0), "editCharacterButton"));

            Assert.Equal(new[] { ViewKind.Help, ViewKind.ScenarioCatalog, ViewKind.CharacterSheets, ViewKind.ActivityFullDetails, ViewKind.Achievements,
                ViewKind.CharacterEditor, ViewKind.CharacterEditor }, opened);
        }
    }
}
