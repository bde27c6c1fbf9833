/*
 * Opens the stage summary on a story prepared by SaveStages and checks what it shows and what
 * continuing saves. That covers the phase text, the stage, music and asset ids, the characters
 * with their hidden flags, the screenshot file, and the edition indices that lead on. The first
 * test saves a new stage. The second updates an earlier stage of a finished story in place.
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
    public class StageSummaryTests : StoryEndTest
    {
        [Fact]
        public void TheSummaryShowsTheStageAndContinuingSavesItWithItsScreenshotAndGoesOnToTheStorySummary()
        {
            // With no finished stage, SaveStages leaves stage 0 as the one being edited and saves
            // no phase for it, so continuing from the summary creates the first phase.
            SaveStages(0);
            // Sol hidden in stage 0 shows as a slot at half alpha and is saved with is_hidden 1.
            AddSol().IsHidden[0] = true;
            var summary = Open<StageSummaryView>(ViewKind.StageSummary, "FirstImmersiveStage");
            Assert.Same(Scenarios.stageScreenshotsPerStage[0], Get<Image>(summary, "stagePreview").sprite);
            Assert.Equal("Había una vez un bosque", Get<TMP_Text>(summary, "storyText").text);
            Assert.Equal(new[] { ("Ana", 1f), ("Sol", 0.5f), ("", 1f), ("", 1f) }, Get<Array>(summary, "characterSlots").Cast<object>()
                .Select(slot => (Get<TMP_Text>(Get<StoryCharacterElement>(slot, "slot"), "characterNameText").text, Get<CanvasGroup>(slot, "canvasGroup").alpha)));

            Person.Click(summary, "helpButton");
            // Returning from help leads back to the summary, and the help view does not stay in
            // the history checked below.
            Person.Click(Person.WaitFor<HelpView>(), "returnButton");
            Person.Click(Person.WaitFor<StageSummaryView>(), "continueButton");
            Confirm();
            Assert.NotNull(Person.WaitFor<StorySummaryView>());
            Assert.Equal(new[] { ViewKind.StorySummary, ViewKind.StageSummary, ViewKind.Login }, History);

            var phase = SavedStory.story_phase.Single();
            // The same database id serves as the phase's stage, its music asset and its single
            // asset.
            int stage = Content.DatabaseId(1);
            Assert.Equal(("Había una vez un bosque", stage, stage, stage), (phase.text, phase.stage.id, phase.music_asset_id, phase.assets.Single().asset_id));
            Assert.Equal(new[] { (Characters.storyCharactersIds[0], 0), (Characters.storyCharactersIds[1], 1) }, phase.characters.Select(c => (c.story_character_id, c.is_hidden)));
            Assert.Equal(Scenarios.stageScreenshotsPerStage[0].texture.EncodeToPNG(), File.ReadAllBytes(phase.images.Single().file_url));
            // After stage 0 is saved the edition moves on to stage 1 with index 0 as the last
            // completed, and the new phase and image ids are kept at index 0.
            Assert.Equal((1, 0, phase.id, phase.images[0].id, false),
                (Edition.stageBeingEditedIndex, Edition.lastCompletedStageIndex, Edition.stagesIds[0], Edition.stageImagesIds[0], Edition.isComplete));
        }

        [Fact]
        public void ReturningGoesBackAndContinuingAnEarlierStageOfAFinishedStoryUpdatesItAndGoesOnToTheEnd()
        {
            SaveStages(3);
            // All three stages are saved, and stage 0 is set as the one edited again.
            Edition.stageBeingEditedIndex = 0;
            var saved = (Edition.stagesIds[0], Edition.stageImagesIds[0]);
            Person.Click(Open<StageSummaryView>(ViewKind.StageSummary, "FirstImmersiveStage"), "returnButton");
            Assert.NotNull(Person.WaitFor<LoginView>());
            // Returning drops the summary from the history, leaving only the login view.
            Assert.Equal(new[] { ViewKind.Login }, History);

            Texts.textsPerStage[0] = "Érase una vez";
            // A new text and a 9 by 9 screenshot for stage 0 are what the update must write over
            // the saved phase.
            var screenshot = Scenarios.stageScreenshotsPerStage[0] = Content.Sprite("Otra captura", 9, 9);
            Person.Click(Open<StageSummaryView>(ViewKind.StageSummary, "FirstImmersiveStage"), "continueButton");
            Confirm();
            Assert.NotNull(Person.WaitFor<StoryEndView>());

            var phases = SavedStory.story_phase;
            // There are still three phases, and stage 0 keeps its phase and image ids, so the
            // stage was updated in place.
            Assert.Equal((3, saved.Item1, "Érase una vez", saved.Item2), (phases.Count, phases[0].id, phases[0].text, phases[0].images.Single().id));
            Assert.Equal(screenshot.texture.EncodeToPNG(), File.ReadAllBytes(phases[0].images[0].file_url));
            // Since the story is complete, the edition points back at the last stage, index 2,
            // with index 2 also the last completed.
            Assert.Equal((2, 2, true), (Edition.stageBeingEditedIndex, Edition.lastCompletedStageIndex, Edition.isComplete));
        }
    }
}
