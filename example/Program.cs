/*
 * Runs the program headlessly from a console. It points the data paths and the file browser's save
 * path into one folder and serves requests from a stub server fed by data.json. It then waits for
 * each view, acts on its controls by field name through Person, and prints each step. The
 * credential shown after registering is what the second login types, so both starts share one
 * server and run in this order.
 */
using System;
using System.IO;
using PrivaNia.Presentation;
using SFB;
using TMPro;
using UnityEngine;

namespace PrivaNia.Example
{
    /// <summary>
    /// Starts the program as Unity would and walks the sign-in path without a person: registering,
    /// saving the credential, the first-time video and the story starter; then, started again,
    /// logging in to the main menu and quitting. What the program logs is printed.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The first argument, when given, is the folder; otherwise a fixed folder under the
            // system temp path, so runs without arguments reuse the same files.
            string folder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "PrivaNia Example");
            Environment.SetEnvironmentVariable("PRIVANIA_PERSISTENT_DATA_PATH", Path.Combine(folder, "Persistent"));
            Environment.SetEnvironmentVariable("PRIVANIA_DATA_PATH", Path.Combine(folder, "Data"));
            StandaloneFileBrowser.SavePath = Path.Combine(folder, "Credencial.txt");

            // Disposed only when Main returns, so the same server answers both starts.
            using var server = new Stubs.AppServer(0, Path.Combine(AppContext.BaseDirectory, "data.json"));

            App.Start(server.Url);
            var login = Step<LoginView>("The login screen is open.");
            Person.Type(login, "nameInputField", "Ana");
            Person.Toggle(login, "acceptTermsToggle");
            Person.Click(login, "registerButton");
            Host.Frame();
            // Read one frame after the register click, giving the login view a frame to show the
            // new credential.
            string nameCode = ((TMP_Text)Host.Get(login, "credentialText")).text;
            Console.WriteLine($"> Registered Ana; her credential is {nameCode}.");

            Person.Click(login, "saveCredentialButton");
            Console.WriteLine($"> Saved the credential in {StandaloneFileBrowser.SavePath}: {File.ReadAllText(StandaloneFileBrowser.SavePath)}");

            Person.Click(login, "continueButton");
            var video = Step<VideoScreenView>("The first-time video plays.");
            Person.WaitUntil(() => ((UnityEngine.UI.Button)Host.Get(video, "actionButton")).interactable);
            Person.Click(video, "actionButton");
            Step<StoryStarterView>("The story starter is open.");

            // Clears the host before starting again; nameCode, kept in this method, is what the
            // second login types.
            Host.Reset();
            App.Start(server.Url);
            login = Step<LoginView>("Started again, the login screen is open.");
            Person.Type(login, "nameCodeInputField", nameCode);
            Person.Click(login, "loginButton");
            Step<NavigationView>($"Logged in as {nameCode}: the main menu is open.");

            Input.TapKey(KeyCode.Escape);
            var confirmation = Step<ConfirmationScreenView>("Escape asks whether to quit.");
            Person.Click(confirmation, "acceptButton");
            Host.Frame();
            Person.WaitUntil(() => Application.HasQuit);
            Console.WriteLine(Application.HasQuit ? "> The program quit." : "> The program did not quit.");
            // The process exit code is 0 when the program quit after the confirmation and 1
            // otherwise.
            return Application.HasQuit ? 0 : 1;
        }

        /// <summary>
        /// Waits up to WaitFor's default frame limit; a view that never opens throws with its type
        /// name, which ends the run.
        /// </summary>
        private static T Step<T>(string description) where T : MonoBehaviour
        {
            var view = Person.WaitFor<T>();
            if (view == null) throw new InvalidOperationException($"{typeof(T).Name} never opened.");
            Console.WriteLine("> " + description);
            return view;
        }
    }
}
