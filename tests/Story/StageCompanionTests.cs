using System.IO;
using System.Linq;
using PrivaNia.Audio;
using PrivaNia.Communication.Model;
using PrivaNia.Example;
using PrivaNia.Presentation;
using PrivaNia.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

namespace PrivaNia.Tests.StoryViews
{
    /// <summary>The screens that the stage editor opens beside a story: the activity, the achievements and the help centre.</summary>
    public class StageCompanionTests : MainMenuTest
    {
        [Fact]
        public void TheActivitysDetailsFillTheScreenAndTheJournalsAnswersAreLoadedAndSavedBackOnLeaving()
        {
            AtMainMenu(SignedUp());
            // With these details the journal shows its story section but not the difficulty one.
            App.Shared<ActivityData>().data = new Activity { title = "Un día en la playa", teacher_name = "Luis Pérez", mission = "Cuenta tu día.", has_tasks = 1 };
            var journal = App.Shared<JournalData>();
            // The journal is filled before the screen opens, so the view must load these values.
            journal.Steps = new[] { true, false, false };
            journal.DifficultyExperience = new[] { "Fácil", "" };

            var screen = Open<ActivityFullDetailsView>(ViewKind.ActivityFullDetails);
            var details = Get<ActivityDetailsView>(screen, "activityDetailsView");
            Assert.Equal(new[] { "Un día en la playa", "Luis Pérez", "Cuenta tu día." }, new[] { "titleField", "teacherNameField", "missionField" }.Select(field => Get<TMP_Text>(details, field).text));
            var journalView = Get<JournalView>(screen, "journalView");
            Assert.Equal((true, false), (Get<GameObject>(journalView, "storySection").activeSelf, Get<GameObject>(journalView, "difficultySection").activeSelf));
            var steps = Get<Toggle[]>(journalView, "stepsToggles");
            Assert.Equal(journal.Steps, steps.Select(step => step.isOn));

            // The toggle is clicked as a pointer event so it changes as it would for a user.
            steps[2].OnPointerClick(new PointerEventData(EventSystem.current));
            Get<TMP_InputField[]>(journalView, "difficultyExperienceInputFields")[1].text = "Nombrar al perro";
            Person.Click(screen, "returnButton");
            // Leaving the screen writes the toggles and fields back into the shared journal data.
            Assert.Equal(new[] { true, false, true }, journal.Steps);
            Assert.Equal(new[] { "Fácil", "Nombrar al perro" }, journal.DifficultyExperience);
            Assert.NotNull(Person.WaitFor<NavigationView>());
            // The activity screen is gone from the history, which lists views newest first.
            Assert.Equal(new[] { ViewKind.Navigation, ViewKind.Login }, History);
        }

        [Fact]
        public void TheAchievementsScreenHasAnEntryForEachGlobalAchievementLockedOrUnlocked()
        {
            AtMainMenu(SignedUp());
            var achievements = App.Shared<GlobalAchievementsData>().GlobalAchievements;
            // Only the second achievement is unlocked, so only its entry's icon is active.
            achievements[1].unlocked = true;

            var screen = Open<AchievementsView>(ViewKind.Achievements);
            var entries = screen.GetComponentsInChildren<AchievementView>();
            Assert.Equal(achievements.Select(achievement => achievement.title), entries.Select(entry => Get<TMP_Text>(entry, "titleField").text));
            Assert.Equal(new[] { false, true, false }, entries.Select(entry => Get<GameObject>(entry, "icon").activeSelf));

            Person.Click(screen, "returnButton");
            Assert.NotNull(Person.WaitFor<NavigationView>());
        }

        [Fact]
        public void TheHelpCentreOpensTabsUpToTheStageEditedListsItsMessagesAndPlaysItsVideos()
        {
            AtMainMenu(SignedUp());
            // Editing stage index 1 makes the tabs up to it interactable, with the cursor changers
            // enabled to match. The third tab stays locked, and the edited stage's tab is the one
            // selected.
            App.Shared<StoryEditionData>().data = new StoryEdition { stageBeingEditedIndex = 1 };
            var achievements = StoryEventsManager.Instance.AchievementManager;
            // These two properties are set so that the second tab lists two help messages.
            achievements.GetProperty("EnterImmersiveStageStage2").Value = 1;
            achievements.GetProperty("TimeIdle60").Value = 61;

            var help = Open<HelpView>(ViewKind.Help);
            Assert.Equal(new[] { "Aquí comienza", "Todo cambia", "Así termina" }, Get<TMP_Text[]>(help, "tabTitles").Select(title => title.text));
            Assert.Equal(new[] { true, true, false }, Get<Toggle[]>(help, "tabs").Select(tab => tab.interactable));
            Assert.Equal(new[] { true, true, false }, Get<Fentetor.MouseCursor.MouseCursorChanger[]>(help, "mouseCursorChanger").Select(changer => changer.enabled));
            Assert.Equal(new[] { false, true, false }, Get<TabModifier[]>(help, "tabsModifiers").Select(tab => Get<GameObject>(tab, "onState").activeSelf));
            var panels = Get<ScrollRect[]>(help, "tabsPanels");
            Assert.Equal(new[] { false, true, false }, panels.Select(panel => panel.gameObject.activeSelf));
            // Inactive panels are included in the search, since only the second panel is active.
            Assert.Equal(new[] { "Ayuda 1", "Ayuda 2 Ayuda 6", "Ayuda 3" }, panels.Select(panel => string.Join(" ",
                panel.content.GetComponentsInChildren<HelpMessageContainer>(true).Select(message => Get<TMP_Text>(message, "titleText").text))));
            // The sound button in the second tab plays that stage's help clip.
            Person.Click(panels[1].content.GetComponentInChildren<ButtonSFX>().GetComponent<Button>());
            Assert.Equal("ayuda_etapa2", AudioSource.History.Last().Clip.name);
            // Selecting the first tab shows its panel and hides the others.
            Get<Toggle[]>(help, "tabs")[0].OnPointerClick(new PointerEventData(null));
            Assert.Equal(new[] { true, false, false }, panels.Select(panel => panel.gameObject.activeSelf));

            // The mouse is put at the top-right corner, and the help cursor gets five seconds to
            // follow it.
            Input.mousePosition = new Vector3(Screen.width, Screen.height);
            Host.RunSeconds(5f);
            var cursor = help.GetComponentInChildren<HelpCursor>();
            // The cursor sits one unit further along z than the mouse's world point, within 0.05.
            Assert.True(Vector3.Distance(Camera.main.ScreenToWorldPoint(Input.mousePosition) + Vector3.forward, cursor.transform.position) < 0.05f);

            var thumbnails = Get<VideoThumbnail[]>(help, "videoThumbnails");
            var player = Get<VideoPlayer>(Get<VideoPlayerController>(help, "videoPlayerController"), "videoPlayer");
            Person.Click(thumbnails[1], "button");
            Assert.True(Person.WaitUntil(() => player.isPlaying));
            // The second thumbnail plays its video from the standalone streaming assets folder.
            Assert.EndsWith("/Standalone/personajes.mp4", player.url);

            // With the first stage's video file removed, playing it fails and the error dialog
            // appears.
            File.Delete(Path.Combine(Application.streamingAssetsPath, "Standalone", "etapa1.mp4"));
            Person.Click(thumbnails[0], "button");
            Assert.Equal("No se puede ver el video", Get<TMP_Text>(Person.WaitFor<ErrorScreenView>(), "titleField").text);
        }
    }
}
