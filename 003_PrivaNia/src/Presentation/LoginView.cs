/*
 * Turns button clicks into events for a LoginPresenter and shows what that presenter reports back.
 * Each attempt first raises an event carrying the raw input. The presenter then calls one of the
 * Show methods. Every result method hides the loading state before it shows the credential panel
 * or raises OnErrorThrown. Listeners are added in OnStart and removed in OnDestruction. The
 * presenter's user output is copied to userData when the view finalizes.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.Presentation
{
    /// <summary>
    /// View of the sign-in screen: registering a new user, whose credential is then shown, or
    /// logging in with a name code. The user it ends with is written to the shared user data.
    /// </summary>
    public class LoginView : View<LoginPresenter, LoginScreen, LoginEndMessage>, IThrowErrorView
    {
        // ---------------------------------------
        // Nested properties
        // ---------------------------------------
        [Header("Register")]
        [SerializeField] private TMP_InputField nameInputField = null;
        /// <summary>
        /// Its state is sent as is with the name; the view itself never blocks a registration when
        /// the terms are not accepted.
        /// </summary>
        [SerializeField] private Toggle acceptTermsToggle = null;
        [SerializeField] private Button termsButton = null;
        [SerializeField] private Button registerButton = null;

        [Header("Login")]
        [SerializeField] private TMP_InputField nameCodeInputField = null;
        [SerializeField] private Button loginButton = null;

        /// <summary>
        /// Hidden until a registration returns the new user's credential.
        /// </summary>
        [Header("Created Credential")]
        [SerializeField] private GameObject credentialPanel = null;
        /// <summary>
        /// Filled with the name code returned by a registration, just before the panel is shown.
        /// </summary>
        [SerializeField] private TMP_Text credentialText = null;
        [SerializeField] private Button saveCredentialButton = null;
        [SerializeField] private Button continueButton = null;

        [Header("Websites")]
        [SerializeField] private Button projectWebsiteButton = null;
        [SerializeField] private Button fentetorWebsiteButton = null;


        // ---------------------------------------
        // Input & Output properties
        // ---------------------------------------
        [Header("Output Data")]
        [SerializeField] private UserData userData = null;


        // ---------------------------------------
        // Error messages and windows
        // ---------------------------------------
        [Header("Error Data")]
        [SerializeField] private ErrorData registrationErrorData = null;
        /// <summary>
        /// Each of these is thrown by exactly one presenter call below: registration, login or
        /// connection failure.
        /// </summary>
        [SerializeField] private ErrorData loginErrorData = null;
        [SerializeField] private ErrorData connectionErrorData = null;


        // ---------------------------------------
        // Events
        // ---------------------------------------
        public event Action<string, bool> OnRegistrationAttempted;
        public event Action<string> OnLoginAttempted;
        public event Action OnPrintCredentialSelected;
        public event Action OnPrintTermsSelected;
        /// <summary>
        /// Raised from the continue button on the credential panel, so a registration ends only
        /// after its credential has been shown.
        /// </summary>
        public event Action OnRegistrationFinished;
        public event Action OnOpenProjectWebsiteSelected;
        public event Action OnOpenFentetorWebsiteSelected;

        public event Action<ErrorData, string[]> OnErrorThrown;


        // ---------------------------------------
        // Default Methods
        // ---------------------------------------
        protected override void OnInitialize()
        {
            // The presenter gets this view so that it can call the public Show methods below.
            presenter = new LoginPresenter(this);
        }

        protected override void OnFinalize()
        {
            // The story namer and the gallery read the user from here, whether the flow went on
            // from a registration or a login.
            userData.data = presenter.UserOutput;
        }

        protected override void OnStart()
        {
            // Starts hidden so that only ShowCreatedCredential reveals the panel.
            credentialPanel.SetActive(false);

            registerButton.onClick.AddListener(OnRegister);
            loginButton.onClick.AddListener(OnLogin);
            termsButton.onClick.AddListener(OnPrintTerms);
            saveCredentialButton.onClick.AddListener(OnPrintCredential);
            continueButton.onClick.AddListener(OnFinishRegistration);
            projectWebsiteButton.onClick.AddListener(OnOpenProjectWebsite);
            fentetorWebsiteButton.onClick.AddListener(OnOpenFentetorWebsite);
        }

        protected override void OnDestruction()
        {
            // Removes exactly the listeners added in OnStart, so no button keeps calling into this
            // view after it is destroyed.
            registerButton.onClick.RemoveListener(OnRegister);
            loginButton.onClick.RemoveListener(OnLogin);
            termsButton.onClick.RemoveListener(OnPrintTerms);
            saveCredentialButton.onClick.RemoveListener(OnPrintCredential);
            continueButton.onClick.RemoveListener(OnFinishRegistration);
            projectWebsiteButton.onClick.RemoveListener(OnOpenProjectWebsite);
            fentetorWebsiteButton.onClick.RemoveListener(OnOpenFentetorWebsite);
        }


        // ---------------------------------------
        // Input callbacks
        // ---------------------------------------
        private void OnRegister()
        {
            // The name and the toggle are passed unchecked, even when the name is empty; checking
            // them is left to the presenter.
            OnRegistrationAttempted?.Invoke(nameInputField.text, acceptTermsToggle.isOn);
        }

        private void OnLogin()
        {
            OnLoginAttempted?.Invoke(nameCodeInputField.text);
        }

        private void OnPrintTerms()
        {
            OnPrintTermsSelected?.Invoke();
        }

        private void OnPrintCredential()
        {
            OnPrintCredentialSelected?.Invoke();
        }

        private void OnFinishRegistration()
        {
            OnRegistrationFinished?.Invoke();
        }

        private void OnOpenProjectWebsite()
        {
            OnOpenProjectWebsiteSelected?.Invoke();
        }

        private void OnOpenFentetorWebsite()
        {
            OnOpenFentetorWebsiteSelected?.Invoke();
        }


        // ---------------------------------------
        // Presenter calls
        // ---------------------------------------
        public void ShowRegistrationLoading()
        {
            // Registration and login show the same loading state, and each result method below
            // hides it again.
            ShowLoading();
        }

        public void ShowLoginLoading()
        {
            ShowLoading();
        }

        public void ShowCreatedCredential(string nameCode)
        {
            // Loading is hidden before the credential appears, so the panel is not covered by the
            // loading state.
            HideLoading();
            credentialText.text = nameCode;
            credentialPanel.SetActive(true);
        }

        public void ShowRegistrationError()
        {
            HideLoading();
            // Null, because these error descriptions take no parameters.
            OnErrorThrown?.Invoke(registrationErrorData, null);
        }

        public void ShowLoginError()
        {
            HideLoading();
            OnErrorThrown?.Invoke(loginErrorData, null);
        }

        public void ShowConnectionError()
        {
            HideLoading();
            OnErrorThrown?.Invoke(connectionErrorData, null);
        }
    }
}
