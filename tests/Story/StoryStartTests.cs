/*
 * Follows the flow from the main menu's new-story item, through the story starter, to the story
 * namer. The tests check what starting a story stores and resets, and how the namer saves the
 * typed name. Each test signs up a fresh user. The second and third tests differ in whether a
 * story already exists, which decides whether the achievements tutorial shows.
 */
using System.Collections.Generic;
using System.Linq;
using PrivaNia.Example;
using PrivaNia.Presentation;
using TMPro;
using UnityEngine;
using Xunit;

namespace PrivaNia.Tests.StoryViews
{
    public class StoryStartTests : MainMenuTest
    {
        /// <summary>From the main menu's new-story item, through the story starter, to the story namer.</summary>
        private static StoryNamerView AtStoryNamer(string nameCode)
        {
            Person.Click(Items(AtMainMenu(nameCode))[0], "createNewButton");
            Person.Click(Person.WaitFor<StoryStarterView>(), "startNewStoryButton");
            return Person.WaitFor<StoryNamerView>();
        }

        private static string[] StoryNames() => Answer<List<Communication.Model.Story>>(Loader.GetStories).Select(story => story.name).ToArray();

        [Fact]
        public void TheNewStoryItemStartsANewStoryWithAFreshEditionAndResetsTheJournalAndTheAchievements()
        {
            var menu = AtMainMenu(SignedUp());
            // The journal and a star are put in a used state first, so the reset on starting a
            // story shows in the asserts at the end.
            var journal = App.Shared<JournalData>();
            journal.Steps = new[] { true };
            journal.DifficultyExperience = new[] { "Fácil" };
            var star = StoryEventsManager.Instance.GetLocalAchievement(0);
            star.Unlocked = true;

            Person.Click(Items(menu)[0], "createNewButton");
            Person.Click(Person.WaitFor<StoryStarterView>(), "startNewStoryButton");
            Assert.NotNull(Person.WaitFor<StoryNamerView>());

            // Starting the story already saves it under a default name, before the user types one.
            var story = Answer<List<Communication.Model.Story>>(Loader.GetStories).Single();
            Assert.Equal("Nueva historia", story.name);
            var edition = App.Shared<StoryEditionData>().data;
            // A new story starts at stage 0, with no finished stage and no linked activity, both
            // kept as -1.
            Assert.Equal((story.id, true, 0, -1, -1), (edition.storyId, edition.isNewStory, edition.stageBeingEditedIndex, edition.lastCompletedStageIndex, edition.linkedActivityId));
            // History holds the newest view first, so this reads the flow backwards from the namer
            // to the login.
            Assert.Equal(new[] { ViewKind.StoryNamer, ViewKind.StoryStarter, ViewKind.Navigation, ViewKind.Login }, History);
            Assert.Equal((null, null), (journal.Steps, journal.DifficultyExperience));
            Assert.False(star.Unlocked);
            Assert.DoesNotContain(true, App.Shared<LocalAchievementsStatusData>().data.unlocked);
        }

        [Fact]
        public void TheTypedNameIsSavedAndTheFirstStoryShowsTheAchievementsTutorial()
        {
            var namer = AtStoryNamer(SignedUp());
            Assert.True(Get<GameObject>(namer, "achievementsTutorial").activeSelf);

            Person.Type(namer, "nameInputField", "El dragón");
            Person.Click(namer, "continueButton");
            Assert.Equal(new[] { "El dragón" }, StoryNames());
            // The name reaches both the stored story and the shared name data, and the first
            // stage's video follows.
            Assert.Equal("El dragón", App.Shared<StoryNameEditionData>().data.storyName);
            Assert.Equal("Aquí comienza", Get<TMP_Text>(Person.WaitFor<VideoScreenView>(), "titleField").text);
        }

        [Fact]
        public void GoingBackAsksFirstAndABlankNameSavesTheStoryUntitledWithoutTheTutorialAfterTheFirstStory()
        {
            string nameCode = SignedUp();
            SaveStory("El bosque", 1);
            var namer = AtStoryNamer(nameCode);
            Assert.False(Get<GameObject>(namer, "achievementsTutorial").activeSelf);

            Person.Click(namer, "returnButton");
            // Cancelling the confirmation keeps the namer open instead of leaving it.
            Person.Click(Person.WaitFor<ConfirmationScreenView>(), "cancelButton");
            Assert.True(Person.WaitUntil(() => namer.gameObject.activeSelf));
            // A name of spaces only counts as blank and is saved as untitled.
            Person.Type(namer, "nameInputField", "   ");
            Person.Click(namer, "continueButton");
            // Contains rather than Equal, because the earlier story is stored too.
            Assert.Contains("(historia sin título)", StoryNames());
        }
    }
}
