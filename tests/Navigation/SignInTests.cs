/*
 * Checks the login view: the start-up scenes, registering and continuing through the first-time
 * video, and refusing a blank name or unaccepted terms. It also covers saving the credential
 * through the file dialog, logging in with known and unknown name codes, and opening the terms and
 * websites. Most tests start the app and act on the login view's fields and buttons by name.
 */
using System.IO;
using System.Linq;
using PrivaNia.Example;
using PrivaNia.Presentation;
using SFB;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace PrivaNia.Tests.Navigation
{
    public class SignInTests : AppTest
    {
        [Fact]
        public void TheProgramStartsWithTheLoadingSceneAndThenLoginAloneInTheHistory()
        {
            StartApp();

            Assert.NotNull(Person.WaitFor<LoginView>());
            // Scenes are listed in load order, with nothing else loaded. Login is the history's
            // only entry, and start-up logged no errors.
            Assert.Equal(new[] { "Main", App.LoadingScene, "Login" }, Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name));
            Assert.Equal(new[] { ViewKind.Login }, History);
            Assert.True(Host.Errors.Count == 0, string.Join("\n", Host.Errors));
        }

        [Fact]
        public void RegisteringShowsTheCredentialAndContinuesThroughTheFirstTimeVideoToTheStoryStarter()
        {
            StartApp();
            var login = Person.WaitFor<LoginView>();
            string nameCode = Register(login, "José");

            // The name code is the lowered name without its accent, followed by four digits.
            Assert.Matches("^jose[0-9]{4}$", nameCode);
            Assert.True(((GameObject)Host.Get(login, "credentialPanel")).activeSelf);

            Person.Click(login, "continueButton");
            // The shared user data holds the new name code already at the click, before the video
            // screen shows.
            Assert.Equal(nameCode, App.Shared<UserData>().data.nameCode);
            var video = Person.WaitFor<VideoScreenView>();
            Assert.Equal("Bienvenida", ((TMPro.TMP_Text)Host.Get(video, "titleField")).text);
            Person.Click(video, "actionButton");
            Assert.NotNull(Person.WaitFor<StoryStarterView>());
        }

        [Fact]
        public void ABlankNameOrTermsNotAcceptedRegisterNobody()
        {
            StartApp();
            var login = Person.WaitFor<LoginView>();
            // The blank name is tried with the terms toggled on. The valid name is tried after
            // toggling them off, so neither attempt registers anyone.
            Person.Type(login, "nameInputField", "   ");
            Person.Toggle(login, "acceptTermsToggle");
            Person.Click(login, "registerButton");
            Person.Type(login, "nameInputField", "Ana");
            Person.Toggle(login, "acceptTermsToggle");
            Person.Click(login, "registerButton");
            Host.RunFrames(5);

            Assert.False(((GameObject)Host.Get(login, "credentialPanel")).activeSelf);
            Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "users.json")));
        }

        [Fact]
        public void SavingTheCredentialWritesItWhereTheDialogSaysAndNothingWhenCancelled()
        {
            StartApp();
            var login = Person.WaitFor<LoginView>();
            string nameCode = Register(login, "Ana");
            string path = Path.Combine(Folder, "Credencial.txt");

            // With "cancel" as the dialog's answer nothing is written. With a real path, the file
            // holds exactly the name code.
            StandaloneFileBrowser.SavePath = "cancel";
            Person.Click(login, "saveCredentialButton");
            Assert.False(File.Exists(path));

            StandaloneFileBrowser.SavePath = path;
            Person.Click(login, "saveCredentialButton");
            StandaloneFileBrowser.SavePath = null;
            Assert.Equal(nameCode, File.ReadAllText(path));
        }

        [Fact]
        public void ARegisteredNameCodeLogsInToTheMainMenuAndAnUnknownOneShowsTheLoginError()
        {
            string nameCode = RegisteredUser();
            var login = Person.WaitFor<LoginView>();
            ((ErrorData)Host.Get(login, "loginErrorData")).title = "Credencial desconocida";

            // An empty name code does nothing: after five frames the login view is still there.
            Person.Type(login, "nameCodeInputField", "");
            Person.Click(login, "loginButton");
            Host.RunFrames(5);
            Assert.NotNull(Object.FindObjectOfType<LoginView>());

            LogIn("nadie0000");
            var error = Person.WaitFor<ErrorScreenView>();
            Assert.Equal("Credencial desconocida", ((TMPro.TMP_Text)Host.Get(error, "titleField")).text);

            // After retry, the registered code opens the navigation view, and the history holds
            // Navigation over Login.
            Person.Click(error, "positiveActionButton");
            LogIn(nameCode);
            Assert.NotNull(Person.WaitFor<NavigationView>());
            Assert.Equal(nameCode, App.Shared<UserData>().data.nameCode);
            Assert.Equal(new[] { ViewKind.Navigation, ViewKind.Login }, History);
        }

        [Fact]
        public void TheTermsAndTheWebsitesOpenThroughTheUrlOpener()
        {
            StartApp();
            var login = Person.WaitFor<LoginView>();
            Person.Click(login, "termsButton");
            Person.Click(login, "projectWebsiteButton");
            Person.Click(login, "fentetorWebsiteButton");

            // The terms open as a local PDF in streaming assets, which must exist. The two
            // websites follow in click order.
            Assert.Equal(Application.streamingAssetsPath + "/Terminos.pdf", Application.OpenedUrls[0]);
            Assert.True(File.Exists(Application.OpenedUrls[0]));
            Assert.Equal(new[] { "https://www.project.example/", "https://www.studio.example/" }, Application.OpenedUrls.Skip(1));
        }
    }
}
