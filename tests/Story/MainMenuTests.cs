/*
 * Drives the main menu's story gallery as a user would. Each test signs up, saves stories, logs in
 * to the menu and clicks through the gallery items and the story view. It then checks the shown
 * texts, stars and previews against the shared edition data, the view history and the stored
 * stories. Each test builds its own user and stories through the base class. The last test breaks
 * a story on disk to reach the error dialog.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PrivaNia.Example;
using PrivaNia.Presentation;
using PrivaNia.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace PrivaNia.Tests.StoryViews
{
    public class MainMenuTests : MainMenuTest
    {
        [Fact]
        public void AnOpenedStoryShowsItsProgressNameStagesCharactersAndStarsAndEditingAStageHandsItOn()
        {
            string nameCode = SignedUp();
            int storyId = SaveStory("El bosque", 3);
            var menu = AtMainMenu(nameCode);
            var items = Items(menu);
            // Item 0 is the new-story panel here, so the saved story follows at index 1.
            Assert.True(Get<GameObject>(items[0], "createNewStoryPanel").activeSelf);
            Assert.Equal("El bosque", Get<TMP_Text>(items[1], "itemText").text);

            Person.Click(items[1], "editButton");
            Assert.True(Person.WaitUntil(() => Shown(menu, NavigationScreen.StoryView)));
            Assert.Equal("El bosque", Get<TMP_Text>(menu, "storyNameText").text);
            // Of the four character slots only the second holds a name, so the expected array
            // keeps blanks for the empty ones.
            Assert.Equal(new[] { "", "Luna", "", "" }, Get<StoryCharacterElement[]>(menu, "characterSlots").Select(slot => Get<TMP_Text>(slot, "characterNameText").text));
            // Of nine stars only the fifth, index 4, is expected active; the same index is checked
            // as unlocked in the events manager at the end.
            Assert.Equal(Enumerable.Range(0, 9).Select(star => star == 4), Get<GameObject[]>(Get<StepLocalAchievementsView>(menu, "localAchievementsStarsGroup"), "stars").Select(star => star.activeSelf));
            Assert.All(Get<StepView[]>(Get<StoryProgressView>(menu, "storyProgressView"), "steps"), step => Assert.Equal(StepStage.COMPLETED, step.StepStage));
            Assert.All(Get<Image[]>(menu, "stagePreviews"), preview => Assert.NotNull(preview.sprite));
            Person.Click(Get<Button[]>(Get<StorySummaryPopupsController>(menu, "storySummaryPopupsController"), "stageDetailsButtons")[1]);
            var details = Get<StageDetailsPopUp>(menu, "stageDetailsPopUp");
            Assert.Equal(("Todo cambia", "Etapa 1"), (Get<TMP_Text>(details, "titleText").text, Get<TMP_Text>(details, "storyText").text));

            Person.Click(Get<Button[]>(menu, "stageEditButtons")[1]);
            // History lists the newest view first, so First() is the view the edit button just
            // opened.
            Assert.Equal(ViewKind.ImmersiveStage, History.First());
            var edition = App.Shared<StoryEditionData>().data;
            // Editing stage 1 hands on the story's id and that stage index, and marks the edition
            // as not new.
            Assert.Equal((storyId, 1, false), (edition.storyId, edition.stageBeingEditedIndex, edition.isNewStory));
            Assert.True(StoryEventsManager.Instance.GetLocalAchievement(4).Unlocked);
        }

        [Fact]
        public void DeletingAStoryAfterTheConfirmationTakesItOffTheGalleryAndAnotherLeftAtItsStageContinuesUnfinishedAfterItsLastStage()
        {
            string nameCode = SignedUp();
            SaveStory("El bosque", 3);
            SaveStory("La cueva", 1);
            var menu = AtMainMenu(nameCode);
            Person.Click(Items(menu)[1], "editButton");
            Person.WaitUntil(() => Shown(menu, NavigationScreen.StoryView));

            Person.Click(menu, "deleteStoryButton");
            Person.Click(Person.WaitFor<ConfirmationScreenView>(), "acceptButton");
            // The wait holds until the gallery is back and shows the new-story item plus the one
            // story left.
            Assert.True(Person.WaitUntil(() => Shown(menu, NavigationScreen.Gallery) && Items(menu).Length == 2));
            Assert.Equal("La cueva", Get<TMP_Text>(Items(menu)[1], "itemText").text);
            // The stored list is read back as well, so the deletion is checked in storage and not
            // only in the gallery.
            Assert.Equal(new[] { "La cueva" }, Answer<List<Communication.Model.Story>>(Loader.GetStories).Select(story => story.name));

            Person.Click(Items(menu)[1], "editButton");
            Person.WaitUntil(() => Shown(menu, NavigationScreen.StoryView));
            Person.Click(Get<Button[]>(menu, "stageEditButtons")[0]);
            Person.Click(Person.WaitFor<ImmersiveStageView>(), "returnButton");
            Person.Click(Person.WaitFor<ConfirmationScreenView>(), "acceptButton");
            // The navigation view is fetched again after leaving the stage, rather than reusing
            // the earlier reference.
            menu = Person.WaitFor<NavigationView>();
            Person.Click(menu, "continueStoryInViewButton");
            Assert.Equal(ViewKind.StoryChanges, History.First());
            var edition = App.Shared<StoryEditionData>().data;
            // Resuming this story edits stage index 1 after last completed index 0, and the story
            // is not complete.
            Assert.Equal((1, 0, false), (edition.stageBeingEditedIndex, edition.lastCompletedStageIndex, edition.isComplete));
        }

        [Fact]
        public void AStoryThatCannotBeReadShowsTheErrorDialog()
        {
            string nameCode = SignedUp();
            // An empty story folder under the user's data folder is enough to make reading the
            // stories fail on login.
            Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, nameCode, "story_7"));
            LogIn(nameCode);
            Assert.Equal("No pudimos abrir tus historias", Get<TMP_Text>(Person.WaitFor<ErrorScreenView>(), "titleField").text);
        }
    }
}
