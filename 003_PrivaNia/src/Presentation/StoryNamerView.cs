/*
 * A Unity component for the story naming screen that turns its button and input field callbacks
 * into plain C# events for the presenter. It also exposes methods the presenter calls to show
 * errors, confirmations and the achievements tutorial. On initialization it builds the presenter
 * from the serialized story edition and user data. On finalization it copies the presenter's name
 * output into the serialized name data, where later steps can read it. Each listener added in
 * OnStart is removed in OnDestruction using the same method reference.
 */
using PrivaNia.Audio;
using PrivaNia.UI;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PrivaNia.Presentation
{
    /// <summary>
    /// View of the story naming step of story creation.
    /// </summary>
    public class StoryNamerView : View<StoryNamerPresenter, StoryNamerScreen, StoryNamerEndMessage>, IThrowErrorView, IThrowConfirmationView
    {
        // ---------------------------------------
        // Nested properties
        // ---------------------------------------
        [Header("Story Namer")]
        [SerializeField] private Button continueButton = null;
        [SerializeField] private Button returnButton = null;
        [SerializeField] private TMP_InputField nameInputField = null;
        /// <summary>
        /// Activated by EnableAchievementsTutorial, which the presenter calls only when the user
        /// data marks this as the user's first story.
        /// </summary>
        [SerializeField] private GameObject achievementsTutorial = null;


        // ---------------------------------------
        // Input & Output properties
        // ---------------------------------------
        [Header("Input & Output Data")]
        [SerializeField] private UserData userData = null;
        /// <summary>
        /// Supplies the story edition handed to the presenter; the name edition data below is where
        /// the chosen name is written back.
        /// </summary>
        [SerializeField] private StoryEditionData storyEditionData = null;
        [SerializeField] private StoryNameEditionData storyNameEditionData = null;


        // ---------------------------------------
        // Music Settings
        // ---------------------------------------
        [Header("Music Setting")]
        [SerializeField] private string musicName = "amb_introclean";

        // ---------------------------------------
        // Error messages and windows
        // ---------------------------------------
        [Header("Error Data")]
        [SerializeField] private ErrorData storyUpdateErrorData = null;

        // ---------------------------------------
        // Confirmation messages and windows
        // ---------------------------------------
        [Header("Confirmation Data")]
        [SerializeField] private ConfirmationData loseChangesConfirmationData = null;


        // ---------------------------------------
        // Events
        // ---------------------------------------
        public event Action<string> OnStoryNameChanged;
        public event Action OnContinued;
        public event Action OnReturned;

        public event Action<ErrorData, string[]> OnErrorThrown;
        public event Action<ConfirmationData> OnConfirmationThrown;


        // ---------------------------------------
        // Default Methods
        // ---------------------------------------
        protected override void OnInitialize()
        {
            // Reads both storyEditionData.data and userData.data.isFirstStory here, so these
            // assets must already be filled when the view initializes.
            presenter = new StoryNamerPresenter(this, storyEditionData.data, userData.data.isFirstStory);
        }

        protected override void OnFinalize()
        {
            // Skipped when neither continuing nor a confirmed return has set the output, which
            // leaves any earlier name data in place.
            if (presenter.StoryNameEditionOutput != null)
                storyNameEditionData.data = presenter.StoryNameEditionOutput;
        }

        protected override void OnStart()
        {
            // The second argument passed to PlayTrack is false.
            BGMusicSceneManager.sceneInstance.PlayTrack(musicName, false);

            continueButton.onClick.AddListener(OnContinue);
            returnButton.onClick.AddListener(OnReturn);
            // Both value changes and end of editing forward the text, so the presenter's copy
            // follows every keystroke as well as the final submitted value.
            nameInputField.onValueChanged.AddListener(OnChangeStoryName);
            nameInputField.onEndEdit.AddListener(OnChangeStoryName);

            InputFieldLimitUtility.LimitCharactersInInputField(nameInputField);
        }

        protected override void OnDestruction()
        {
            continueButton.onClick.RemoveListener(OnContinue);
            returnButton.onClick.RemoveListener(OnReturn);
            nameInputField.onValueChanged.RemoveListener(OnChangeStoryName);
            nameInputField.onEndEdit.RemoveListener(OnChangeStoryName);
        }


        // ---------------------------------------
        // Input callbacks
        // ---------------------------------------
        private void OnChangeStoryName(string name)
        {
            OnStoryNameChanged?.Invoke(name);
        }

        private void OnContinue()
        {
            OnContinued?.Invoke();
        }

        private void OnReturn()
        {
            OnReturned?.Invoke();
        }

        public void ShowStoryUpdateError()
        {
            // Passes no format arguments, so the error is shown with its stored text only, and
            // only if something is subscribed to OnErrorThrown.
            OnErrorThrown?.Invoke(storyUpdateErrorData, null);
        }

        public void ShowLoseChangesConfirmation(Action onAccept)
        {
            // Overwrites the accept action on the shared confirmation data each time, so only the
            // most recent callback runs when the user accepts.
            loseChangesConfirmationData.acceptAction = () =>
            {
                onAccept?.Invoke();
            };
            // The confirmation window appears only if a listener handles OnConfirmationThrown;
            // otherwise the return never happens.
            OnConfirmationThrown?.Invoke(loseChangesConfirmationData);
        }

        public void EnableAchievementsTutorial()
        {
            achievementsTutorial.SetActive(true);
        }
    }
}
