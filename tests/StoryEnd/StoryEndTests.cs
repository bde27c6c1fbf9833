/*
 * Opens the story end view on a finished story. It checks that renaming and continuing save the
 * name before the publish view, that a stage can be reopened for editing, and that the activity
 * and exit buttons send their end messages. The second test removes the story's folder so the name
 * save fails and the error dialog shows.
 */
using System;
using System.IO;
using System.Linq;
using PrivaNia.Example;
using PrivaNia.Presentation;
using PrivaNia.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace PrivaNia.Tests.StoryEndViews
{
    public class StoryEndTests : StoryEndTest
    {
        [Fact]
        public void TheEndRenamesTheStoryAndSavesItsNameOnContinuingToPublishShowsStageDetailsAndEditsAStage()
        {
            SaveStages(3);
            // A linked activity id is what makes the activity button visible here.
            Edition.linkedActivityId = 1;
            var end = Open<StoryEndView>(ViewKind.StoryEnd, "ThirdImmersiveStage");
            Assert.Equal("El bosque", Get<TMP_InputField>(end, "storyNameField").text);
            Assert.Equal(Scenarios.stageScreenshotsPerStage, Get<Image[]>(end, "stagePreviews").Select(preview => preview.sprite));
            Assert.True(Get<Button>(end, "activityButton").gameObject.activeSelf);
            // Details button 2 opens the third stage's popup, whose text is the one SaveStages
            // wrote.
            Person.Click(Get<Button[]>(Get<StorySummaryPopupsController>(end, "storySummaryPopupsController"), "stageDetailsButtons")[2]);
            var popUp = Get<StageDetailsPopUp>(end, "stageDetailsPopUp");
            Assert.Equal((true, "Así termina", "Etapa 2"), (popUp.gameObject.activeSelf, Get<TMP_Text>(popUp, "titleText").text, Get<TMP_Text>(popUp, "storyText").text));

            Person.Type(end, "storyNameField", "El bosque encantado");
            Person.Click(end, "continueButton");
            Assert.NotNull(Person.WaitFor<StoryPublishView>());
            Assert.Equal(("El bosque encantado", "El bosque encantado"), (SavedStory.name, App.Shared<StoryNameEditionData>().data.storyName));
            // Continuing to publish leaves no stage being edited, shown as -1, and the story stays
            // complete.
            Assert.Equal((-1, true), (Edition.stageBeingEditedIndex, Edition.isComplete));

            end = Open<StoryEndView>(ViewKind.StoryEnd, "ThirdImmersiveStage");
            // Editing stage 1 moves the flow back to the second immersive stage.
            Person.Click(Get<Button[]>(end, "stageEditButtons")[1]);
            Assert.Equal((ViewKind.ImmersiveStage, "SecondImmersiveStage", 1), (History.First(), State, Edition.stageBeingEditedIndex));
            var messages = Heard(end);
            Person.Click(end, "activityButton");
            Person.Click(end, "exitButton");
            Assert.Equal(new Enum[] { StoryEndEndMessage.SelectedShowActivity, StoryEndEndMessage.Exited }, messages);
        }

        [Fact]
        public void AFailedSaveOfTheNameShowsTheErrorDialog()
        {
            SaveStages(3);
            var end = Open<StoryEndView>(ViewKind.StoryEnd, "ThirdImmersiveStage");
            // The story's folder is deleted after the view has opened, so the save on continuing
            // fails.
            Directory.Delete(Path.Combine(Application.persistentDataPath, App.Shared<UserData>().data.nameCode, "story_" + Story.id), true);

            Person.Click(end, "continueButton");
            Assert.Equal("No pudimos guardar la historia", Get<TMP_Text>(Person.WaitFor<ErrorScreenView>(), "titleField").text);
            // After the failed save the history stays at the story end.
            Assert.Equal(ViewKind.StoryEnd, History.First());
        }
    }
}
