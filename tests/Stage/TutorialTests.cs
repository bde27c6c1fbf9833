/*
 * Tests of the stage's first-visit tutorials, run on the stage that StageTest opens for a
 * signed-in user's saved story. One test follows the welcome notice into the story tutorial and
 * then the general tutorial, checking the right menu, where the balloon sits and that
 * notifications stay paused until the last tutorial ends. The other finishes the story tutorial
 * and checks what each menu toggle and the close button show. Both reach private fields of the
 * stage, trigger and tutorial controls by name, so renaming those fields breaks these tests.
 */
using System.Linq;
using PrivaNia.Example;
using PrivaNia.ImmersiveStage;
using PrivaNia.ImmersiveStage.Tutorial;
using PrivaNia.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace PrivaNia.Tests.Stage
{
    public class TutorialTests : StageTest
    {
        [Fact]
        public void TheWelcomeNoticeLeadsIntoTheStoryAndGeneralTutorialsInTurnWithNotificationsPausedMeanwhile()
        {
            // As soon as the stage opens, the welcome is up: its button is active, its text is
            // set, its clip has played and notifications are paused.
            var stage = OpenStage();
            var trigger = Object.FindObjectOfType<ImmersiveStageTutorialTrigger>();
            var tutorials = Get<TutorialControls>(trigger, "tutorialControls");
            bool Showing(string tutorial) => tutorials.transform.Find(tutorial).gameObject.activeSelf;
            bool Paused() => Get<bool>(NotificationManager.instance, "isPaused");
            var welcome = Get<Button>(trigger, "bigNotificationDismissButton");
            Assert.True(welcome.gameObject.activeSelf);
            Assert.Equal("Te damos la bienvenida a la etapa 1.", Get<TMP_Text>(trigger, "bitNotificationText").text);
            Assert.Contains("bienvenida_etapa1", AudioSource.PlayedClips.Select(clip => clip.name));
            Assert.True(Paused());

            // Dismissing the welcome starts the story tutorial with the right menu open; two
            // clicks of next close that menu and move on to the general tutorial.
            Person.Click(welcome);
            Assert.True(Showing("Tutorial Mi Historia"));
            Assert.True(Get<GameObject>(stage, "rightMenu").activeSelf);
            var next = Get<Button>(tutorials, "nextButton");
            Person.Click(next);
            Person.Click(next);
            Assert.False(Get<GameObject>(stage, "rightMenu").activeSelf);
            Assert.True(Showing("Tutorial General"));
            // One frame lets the balloon positioner place the balloon, which then sits 150 units
            // to the right of the finish button.
            Host.Frame();
            var balloon = tutorials.GetComponentInChildren<TutorialBalloonPositioner>();
            Assert.Equal(Get<Button>(stage, "finishButton").transform.position + new Vector3(150f, 0f, 0f), balloon.transform.position);
            Assert.True(Paused());

            // Two more clicks end the general tutorial, and only then do notifications resume.
            Person.Click(next);
            Person.Click(next);
            Assert.False(tutorials.HasActiveTutorial());
            Assert.False(Paused());
        }

        [Fact]
        public void AfterTheStoryTutorialTheMenusTogglesOpenAndCloseTheMenusAndTheStoryPopUpWhoseTextCanBeTyped()
        {
            // The welcome is dismissed and the story tutorial stepped through with two clicks of
            // next, so every panel starts hidden.
            var stage = OpenStage();
            var tutorials = Object.FindObjectOfType<TutorialControls>();
            Person.Click(Get<Button>(Object.FindObjectOfType<ImmersiveStageTutorialTrigger>(), "bigNotificationDismissButton"));
            Person.Click(Get<Button>(tutorials, "nextButton"));
            Person.Click(Get<Button>(tutorials, "nextButton"));
            var story = Get<MyStoryPopupView>(stage, "myStoryPopupView");
            // Order of the flags: left menu, right menu, story pop-up, close button.
            bool[] Shown() => new[] { Get<GameObject>(stage, "leftMenu"), Get<GameObject>(stage, "rightMenu"), story.gameObject,
                Get<Button>(stage, "closeRightMenuAndStoryPopup").gameObject }.Select(shown => shown.activeSelf).ToArray();
            Assert.Equal(new[] { false, false, false, false }, Shown());

            // The left button shows only the left menu; once it is toggled off, the right button
            // shows the right menu, the pop-up and the close button together.
            Person.Toggle(stage, "leftButton");
            Assert.Equal(new[] { true, false, false, false }, Shown());
            Person.Toggle(stage, "leftButton");
            Person.Toggle(stage, "rightButton");
            Assert.Equal(new[] { false, true, true, true }, Shown());
            // The pop-up's first text field must be visible and not read-only, so the story can be
            // typed.
            var field = Get<TMP_InputField[]>(story, "storyInputFields")[0];
            Assert.True(field.gameObject.activeInHierarchy && !field.readOnly);
            // The close button hides the right menu, the pop-up and itself.
            Person.Click(stage, "closeRightMenuAndStoryPopup");
            Assert.Equal(new[] { false, false, false, false }, Shown());
        }
    }
}
