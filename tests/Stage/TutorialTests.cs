using System.Linq;
using PrivaNia.Example;
using PrivaNia.ImmersiveStage;
using PrivaNia.ImmersiveStage.Tutorial;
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

            Person.Click(welcome);
            Assert.True(Showing("Tutorial Mi Historia"));
            Assert.True(Get<GameObject>(stage, "rightMenu").activeSelf);
            var next = Get<Button>(tutorials, "nextButton");
            Person.Click(next);
            Person.Click(next);
            Assert.False(Get<GameObject>(stage, "rightMenu").activeSelf);
            Assert.True(Showing("Tutorial General"));
            Host.Frame();
            var balloon = tutorials.GetComponentInChildren<TutorialBalloonPositioner>();
            Assert.Equal(Get<Button>(stage, "finishButton").transform.position + new Vector3(150f, 0f, 0f), balloon.transform.position);
            Assert.True(Paused());

            Person.Click(next);
            Person.Click(next);
            Assert.False(tutorials.HasActiveTutorial());
            Assert.False(Paused());
        }
    }
}
