/*
 * Opens the story summary after each finished stage and checks what it shows. It also checks that
 * continuing plays the next stage's video and reaches that stage's changes, that a finished stage
 * can be edited, and that exiting clears the edition. WatchTheVideo clicks through the video and
 * returns its title together with the flow's state.
 */
using System;
using System.Linq;
using PrivaNia.Example;
using PrivaNia.Presentation;
using PrivaNia.UI;
using TMPro;
using UnityEngine.UI;
using Xunit;

namespace PrivaNia.Tests.StoryEndViews
{
    public class StorySummaryTests : StoryEndTest
    {
        [Fact]
        public void TheSummaryShowsTheStoryContinuesThroughTheNextStagesVideoEditsAFinishedStageAndExits()
        {
            SaveStages(1);
            var summary = Open<StorySummaryView>(ViewKind.StorySummary, "FirstImmersiveStage");
            Assert.Equal("El bosque", Get<TMP_Text>(summary, "storyNameText").text);
            Assert.Same(Scenarios.stageScreenshotsPerStage[0], Get<Image[]>(summary, "stagePreviews")[0].sprite);
            // With one stage finished only stage 0 can be edited, and its details button is the
            // only one enabled.
            Assert.Equal(new[] { true, false, false }, Get<Button[]>(summary, "stageEditButtons").Select(button => button.gameObject.activeSelf));
            Assert.Equal(new[] { "Ana", "", "", "" }, Get<StoryCharacterElement[]>(summary, "characterSlots").Select(slot => Get<TMP_Text>(slot, "characterNameText").text));
            var details = Get<Button[]>(Get<StorySummaryPopupsController>(summary, "storySummaryPopupsController"), "stageDetailsButtons");
            Assert.Equal(new[] { true, false, false }, details.Select(button => button.enabled));
            Person.Click(details[0]);
            var popUp = Get<StageDetailsPopUp>(summary, "stageDetailsPopUp");
            Assert.True(popUp.gameObject.activeSelf);
            Assert.Equal(("Aquí comienza", "Había una vez un bosque"), (Get<TMP_Text>(popUp, "titleText").text, Get<TMP_Text>(popUp, "storyText").text));
            Assert.Same(Scenarios.stageScreenshotsPerStage[0], Get<Image>(popUp, "storyPreview").sprite);

            Person.Click(summary, "continueButton");
            Assert.Equal(("Todo cambia", "SecondStage"), WatchTheVideo());
            // The second stage is set as finished by hand, as the flow would leave it, so the
            // summary leads on to the third stage.
            Edition.lastCompletedStageIndex = 1;
            Edition.stageBeingEditedIndex = 2;
            Person.Click(Open<StorySummaryView>(ViewKind.StorySummary, "SecondImmersiveStage"), "continueButton");
            Assert.Equal(("Así termina", "ThirdStage"), WatchTheVideo());

            summary = Open<StorySummaryView>(ViewKind.StorySummary, "ThirdImmersiveStage");
            // Editing stage 1 makes it the stage being edited, while the last completed index
            // stays at 1.
            Person.Click(Get<Button[]>(summary, "stageEditButtons")[1]);
            Assert.Equal((ViewKind.ImmersiveStage, "SecondImmersiveStage"), (History.First(), State));
            Assert.Equal((1, 1), (Edition.stageBeingEditedIndex, Edition.lastCompletedStageIndex));
            var messages = Heard(summary);
            Person.Click(summary, "exitButton");
            Assert.Equal(new Enum[] { StorySummaryEndMessage.Exited }, messages);
            // Exiting clears the shared edition data.
            Assert.Null(App.Shared<StoryEditionData>().data);
        }

        /// <summary>The title of the stage's video, and the flow's state once its button takes the story on to the stage's changes.</summary>
        private (string, string) WatchTheVideo()
        {
            var video = Person.WaitFor<VideoScreenView>();
            string title = Get<TMP_Text>(video, "titleField").text;
            // The video's action button is what leads on to the stage's changes.
            Person.Click(video, "actionButton");
            Assert.NotNull(Person.WaitFor<StoryChangesView>());
            Assert.Equal(ViewKind.StoryChanges, History.First());
            return (title, State);
        }
    }
}
