/*
 * Runs the login screen's logic by reacting to view events for registering, logging in, saving a
 * new credential, opening the terms document and opening two websites. Register and login requests
 * go to an authenticator, which replies through success and error callbacks. The success callbacks
 * store the name code and credential in fields that later handlers read. Both flows end by
 * building UserOutput from the stored name code and finalizing the view with a message naming the
 * finished path. Registration takes two steps: the reply first shows the credential, and
 * UserOutput is written only when the user continues.
 */
using PrivaNia.DataHandling;
using PrivaNia.Communication.Responses;
using UnityEngine;
using SFB;
using System;
using System.IO;

namespace PrivaNia.Presentation
{
    /// <summary>
    /// This class contains the logic corresponding to the login screen
    /// </summary>
    public class LoginPresenter : Presenter<LoginView>
    {
        /// <summary>
        /// User data
        /// </summary>
        public User UserOutput { get; private set; }

        //Authenticator reference
        IAuthenticator authenticator = null;
        //Another type of reference for a new class for opening urls
        IUrlOpener urlOpener = null;
        //Utils and other references 
        private string nameCode = null;
        /// <summary>
        /// Credential text from the last successful registration; it stays null until then, so
        /// saving is ignored before a registration succeeds.
        /// </summary>
        private string credentialUrl = null;


        const string projectWebsite = "https://www.project.example/";
        const string fentetorWebsite = "https://www.studio.example/";

        //Constructor
        //Here we're using the class AuthenticatorCreator from the library
        //PrivaNia.DataHandling to get the authenticator
        public LoginPresenter(LoginView view) : base(view)
        {
            // Both collaborators are assigned before SetInitialScreen runs, so the handlers always
            // find them set.
            authenticator = AuthenticatorCreator.GetAuthenticator();
            urlOpener = UrlOpenerCreator.Create();
            SetInitialScreen();
        }

        protected override void AddViewListeners()
        {
            view.OnRegistrationAttempted += OnAttemptRegister;
            view.OnLoginAttempted += OnAttemptLogin;
            view.OnPrintCredentialSelected += OnPrintCreatedCredential;
            view.OnPrintTermsSelected += OnPrintTerms;
            view.OnRegistrationFinished += OnContinueAfterRegister;
            view.OnOpenProjectWebsiteSelected += OpenProjectWebsite;
            view.OnOpenFentetorWebsiteSelected += OpenFentetorWebsite;
        }

        /// <summary>
        /// Unsubscribes exactly the seven handlers added in AddViewListeners, so the two lists must
        /// be kept in step.
        /// </summary>
        protected override void RemoveViewListeners()
        {
            view.OnRegistrationAttempted -= OnAttemptRegister;
            view.OnLoginAttempted -= OnAttemptLogin;
            view.OnPrintTermsSelected -= OnPrintTerms;
            view.OnPrintCredentialSelected -= OnPrintCreatedCredential;
            view.OnRegistrationFinished -= OnContinueAfterRegister;
            view.OnOpenProjectWebsiteSelected -= OpenProjectWebsite;
            view.OnOpenFentetorWebsiteSelected -= OpenFentetorWebsite;
        }

        protected override void SetInitialScreen()
        {
            view.ShowScreen(LoginScreen.Welcome);
        }

        void WriteUserOutput()
        {
            // Inside the initializer the left nameCode is the User member and the right one is
            // this presenter's field.
            UserOutput = new User
                {
                    nameCode = nameCode
                };
        }


        private void OnAttemptRegister(string name, bool acceptTerms)
        {
            // A blank or whitespace-only name returns without calling the authenticator or giving
            // the view any feedback.
            if (string.IsNullOrEmpty(name) || string.IsNullOrWhiteSpace(name))
            {

                return;
            }

            if (!acceptTerms)
            {
                return;
            }

            view.ShowRegistrationLoading();

            // On success UpdateViewAfterRegister stores the returned name code and credential; the
            // user is not finalized yet.
            authenticator.Register(name, UpdateViewAfterRegister, OnRegistrationError);
        }

        private void OnAttemptLogin(string nameCode)
        {

            
            if (!string.IsNullOrEmpty(nameCode) && !string.IsNullOrWhiteSpace(nameCode))
            {
                view.ShowLoginLoading();

                // The lambda captures the typed nameCode so the success path can pass it on.
                // Rejected logins and connection failures go to separate error handlers.
                authenticator.Login(nameCode, userLoginResponse =>
                {
                    UpdateViewAfterLogin(userLoginResponse, nameCode);
                }, OnLoginError, OnConnectionError);
            }

            return;
        }

        private void OnPrintTerms()
        {
            string route = Application.streamingAssetsPath + "/Terminos.pdf";


            urlOpener.OpenUrl(route);
        }

        private void OnPrintCreatedCredential()
        {

            // Returns before any registration has stored a credential.
            if (string.IsNullOrEmpty(credentialUrl) || string.IsNullOrWhiteSpace(credentialUrl)) return;
            
            string path = StandaloneFileBrowser.SaveFilePanel("Guardar crendencial", "", "Credencial", "txt");

            // An empty path means the save dialog was cancelled, so nothing is written.
            if (!string.IsNullOrEmpty(path))
            {
                try
                {
                    File.WriteAllText(path, credentialUrl);
                }
                catch
                {
                    // A failed write reuses the registration error display.
                    view.ShowRegistrationError();
                }
            }

        }

        private void OnContinueAfterRegister()
        {
            // Relies on UpdateViewAfterRegister having set nameCode first; otherwise the User
            // would carry a null name code.
            WriteUserOutput();

            view.Finalize(LoginEndMessage.Registered);
        }

        private void UpdateViewAfterRegister(UserRegisterResponse response)
        {
            nameCode = response.register.name_code;
            credentialUrl = response.register.credential;
            view.ShowCreatedCredential(nameCode);
        }

        private void UpdateViewAfterLogin(UserLoginResponse response, string loginNameCode)
        {
            // The login response does not return which nameCode is associated with the
            // role "coach", so we need to know which coach just logged in
            nameCode = loginNameCode;
            WriteUserOutput();

            view.Finalize(LoginEndMessage.LoggedIn);
        }

        private void OnRegistrationError(Exception error)
        {
            view.ShowRegistrationError();
        }

        private void OnLoginError(string error)
        {
            view.ShowLoginError();
        }

        private void OnConnectionError(Exception error)
        {
            view.ShowConnectionError();
        }

        private void OpenProjectWebsite()
        {
            urlOpener.OpenUrl(projectWebsite);
        }

        private void OpenFentetorWebsite()
        {
            urlOpener.OpenUrl(fentetorWebsite);
        }
    }
}
