using System.Collections.Generic;
using PrivaNia.Example;
using PrivaNia.Presentation;
using TMPro;
using UnityEngine;

namespace PrivaNia.Tests
{
    /// <summary>
    /// A test of the whole program: the example's first scene and view scenes, driven through the
    /// views' buttons and fields.
    /// </summary>
    public abstract class AppTest : UnityTest
    {
        protected App App;

        protected App StartApp(string serverUrl = null) => App = App.Start(serverUrl);

        protected IEnumerable<ViewKind> History => (Stack<ViewKind>)Host.Get(App.Navigator, "navigationHistory");

        /// <summary>Registers a user from the login screen and returns the credential shown.</summary>
        protected static string Register(LoginView login, string name)
        {
            Person.Type(login, "nameInputField", name);
            Person.Toggle(login, "acceptTermsToggle");
            Person.Click(login, "registerButton");
            return ((TMP_Text)Host.Get(login, "credentialText")).text;
        }

        /// <summary>A user registered in an earlier run of the program, and the program started again.</summary>
        protected string RegisteredUser(string name = "Ana")
        {
            StartApp();
            string nameCode = Register(Person.WaitFor<LoginView>(), name);
            Host.Reset();
            StartApp();
            return nameCode;
        }

        /// <summary>A new user at the story starter, with the app's server at hand for the activity code.</summary>
        protected StoryStarterView AtStoryStarter(Stubs.AppServer server)
        {
            StartApp(server.Url);
            Register(Person.WaitFor<LoginView>(), "Ana");
            Person.Click(Person.WaitFor<LoginView>(), "continueButton");
            Person.Click(Person.WaitFor<VideoScreenView>(), "actionButton");
            return Person.WaitFor<StoryStarterView>();
        }

        protected static void LogIn(string nameCode)
        {
            var login = Person.WaitFor<LoginView>();
            Person.Type(login, "nameCodeInputField", nameCode);
            Person.Click(login, "loginButton");
        }
    }
}
