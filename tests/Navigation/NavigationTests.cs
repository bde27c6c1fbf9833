/*
 * Drives the app as a user would, by typing, clicking and tapping keys, and checks the views,
 * texts and view history that result. ActivityError turns a wrong activity code on the story
 * starter into an error screen with chosen buttons, and the first two tests start from it. The
 * others cover the quit confirmation, the loading panels and the first-time video. Each test waits
 * on frames, seconds or server answers before it asserts.
 */
using System.IO;
using System.Linq;
using PrivaNia.Example;
using PrivaNia.Presentation;
using PrivaNia.UI;
using Proyecto26;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

namespace PrivaNia.Tests.Navigation
{
    public class NavigationTests : AppTest
    {
        /// <summary>
        /// The error options are set before the code is sent, so the error screen that follows
        /// shows only the buttons asked for.
        /// </summary>
        private static ErrorScreenView ActivityError(StoryStarterView starter, string code, ErrorOptions options)
        {
            ((ErrorData)Host.Get(starter, "activityErrorData")).errorOptions = options;
            Person.Type(starter, "activityCodeInputField", code);
            Person.Click(starter, "viewActivityButton");
            // Each check pumps the REST client's pending answers, so the lookup's reply can arrive
            // and the error scene load.
            Person.WaitUntil(() =>
            {
                RestClient.WaitForResponses();
                return Object.FindObjectOfType<ErrorScreenView>() != null;
            });
            return Person.WaitFor<ErrorScreenView>();
        }

        [Fact]
        public void AViewsErrorShowsTheErrorSceneWithItsTextsAndRetryReloadsTheViewThatFailed()
        {
            // The server is given no data file, so the code NOPE matches no activity.
            using var server = new Stubs.AppServer(0, null);
            var starter = AtStoryStarter(server);

            var error = ActivityError(starter, "NOPE", ErrorOptions.PositiveOnly);
            Assert.Equal("Código incorrecto", ((TMP_Text)Host.Get(error, "titleField")).text);
            Assert.Equal("No hay ninguna actividad con el código NOPE.", ((TMP_Text)Host.Get(error, "descriptionField")).text);
            Assert.False(((Button)Host.Get(error, "negativeActionButton")).gameObject.activeSelf);

            // Retry loads the story starter again. The history lists the newest view first, and
            // the error scene is not in it.
            Person.Click(error, "positiveActionButton");
            Assert.NotNull(Person.WaitFor<StoryStarterView>());
            Assert.Equal(new[] { ViewKind.StoryStarter, ViewKind.Login }, History);
        }

        [Fact]
        public void GoingBackReloadsTheViewUnderTheTopOfTheHistoryAndNeverEmptiesIt()
        {
            using var server = new Stubs.AppServer(0, null);
            var error = ActivityError(AtStoryStarter(server), "NOPE", ErrorOptions.NegativeOnly);

            // Going back drops StoryStarter from the history and reloads Login, the view under it.
            Person.Click(error, "negativeActionButton");
            var login = Person.WaitFor<LoginView>();
            Assert.Equal(new[] { ViewKind.Login }, History);

            ((ErrorData)Host.Get(login, "loginErrorData")).errorOptions = ErrorOptions.NegativeOnly;
            LogIn("nadie0000");
            var loginError = Person.WaitFor<ErrorScreenView>();
            Assert.Equal("Credencial incorrecta", ((TMP_Text)Host.Get(loginError, "titleField")).text);
            Person.Click(loginError, "negativeActionButton");
            Host.RunFrames(10);
            Assert.NotNull(Object.FindObjectOfType<ErrorScreenView>());
            Assert.Equal(new[] { ViewKind.Login }, History);
        }

        [Fact]
        public void EscapeOrAQuitRequestLaysOneQuitConfirmationOverTheViewAndAcceptingQuitsOnlyOnceItIsGone()
        {
            StartApp();
            var login = Person.WaitFor<LoginView>();

            // Escape hides the login view rather than removing it: the same object is checked
            // active again later.
            Input.TapKey(KeyCode.Escape);
            var confirmation = Person.WaitFor<ConfirmationScreenView>();
            Assert.False(login.gameObject.activeSelf);
            Assert.Equal("¿Quieres cerrar la aplicación?", ((TMP_Text)Host.Get(confirmation, "descriptionField")).text);

            Person.Click(confirmation, "cancelButton");
            Person.WaitUntil(() => Object.FindObjectOfType<ConfirmationScreenView>() == null);
            Assert.True(login.gameObject.activeSelf);
            Assert.False(Application.HasQuit);

            // RequestQuit answers false and opens the confirmation. A second request and another
            // Escape while it is up must still leave a single confirmation.
            Assert.False(Application.RequestQuit());
            confirmation = Person.WaitFor<ConfirmationScreenView>();
            Assert.False(Application.RequestQuit());
            Input.TapKey(KeyCode.Escape);
            Host.RunFrames(10);
            Assert.Single(Object.FindObjectsOfType<ConfirmationScreenView>());

            // Accepting does not quit within the click. HasQuit turns true only on later frames,
            // and by then the confirmation is gone and login is active again.
            Person.Click(confirmation, "acceptButton");
            Assert.False(Application.HasQuit);
            Person.WaitUntil(() => Application.HasQuit);
            Assert.Null(Object.FindObjectOfType<ConfirmationScreenView>());
            Assert.True(login.gameObject.activeSelf);
        }

        [Fact]
        public void TheLoadingScreenShowsWhileAViewWaitsAndAcrossTheChangeToAViewThatAsksForIt()
        {
            string nameCode = RegisteredUser();
            var login = Person.WaitFor<LoginView>();
            // Passing true includes inactive children, so the hidden panels are found too.
            var panels = Object.FindObjectOfType<LoadingView>().GetComponentsInChildren<AnimatedPanel>(true);
            Assert.All(panels, panel => Assert.False(panel.gameObject.activeSelf));

            login.ShowLoading();
            Host.RunSeconds(0.5f);
            Assert.All(panels, panel => Assert.True(panel.gameObject.activeSelf));
            login.HideLoading();
            Host.RunSeconds(0.5f);
            Assert.All(panels, panel => Assert.False(panel.gameObject.activeSelf));

            // The first panel's trigger history is cleared and then records the login to the
            // navigation view. It must begin with Show and end with Hide, so the loading screen
            // spans the change of view and ends hidden.
            var triggers = panels[0].GetComponent<Animator>().TriggerHistory;
            triggers.Clear();
            LogIn(nameCode);
            Person.WaitFor<NavigationView>();
            Host.RunSeconds(0.5f);
            Assert.Equal("Show", triggers.First());
            Assert.Equal("Hide", triggers.Last());
            Assert.All(panels, panel => Assert.False(panel.gameObject.activeSelf));
        }

        [Fact]
        public void TheVideoScreenPlaysItsVideoAndContinuesWithItsButtonOnceAllowed()
        {
            StartApp();
            var firstTimeVideo = (VideoData)Host.Get(App.Navigator, "firstTimeVideoData");
            // With this flag set, the continue button stays disabled until the video ends.
            firstTimeVideo.blockScreenUntilFinished = true;
            Register(Person.WaitFor<LoginView>(), "Ana");
            Person.Click(Person.WaitFor<LoginView>(), "continueButton");

            var video = Person.WaitFor<VideoScreenView>();
            var button = (Button)Host.Get(video, "actionButton");
            var controller = (VideoPlayerController)Host.Get(video, "videoPlayerController");
            var player = (VideoPlayer)Host.Get(controller, "videoPlayer");
            Assert.False(button.interactable);
            Assert.EndsWith("/Standalone/bienvenida.mp4", player.url);

            var playButton = (Button)Host.Get(controller, "playButton");
            Assert.True(Person.WaitUntil(() => playButton.gameObject.activeInHierarchy));
            Person.Click(playButton);
            Assert.True(player.isPlaying);
            // Running past the player's default length by a tenth of a second finishes the video,
            // which makes the button interactable.
            Host.RunSeconds(VideoPlayer.DefaultLength + 0.1f);
            Assert.True(button.interactable);

            Person.Click(button);
            Assert.NotNull(Person.WaitFor<StoryStarterView>());
        }

        [Fact]
        public void AVideoThatCannotPlayShowsTheErrorDialog()
        {
            StartApp();
            // Without the video file the player cannot play, and the error dialog replaces the
            // video screen.
            File.Delete(Path.Combine(Application.streamingAssetsPath, "Standalone", "bienvenida.mp4"));
            Register(Person.WaitFor<LoginView>(), "Ana");
            Person.Click(Person.WaitFor<LoginView>(), "continueButton");

            var error = Person.WaitFor<ErrorScreenView>();
            Assert.Equal("No se puede ver el video", ((TMP_Text)Host.Get(error, "titleField")).text);
        }
    }
}
