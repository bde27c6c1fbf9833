/*
 * Collects a story title typed in the naming view and saves it against the story being created.
 * The view raises a name-change event on each edit, and the presenter keeps the latest text. On
 * continue, a blank text falls back to a default title, and the result is recorded as the output.
 * The presenter then shows a loading indicator and asks the story saver to update the story. It
 * finalizes with Continued on success or shows an error on failure. Returning asks for
 * confirmation first and then finalizes with Returned and an empty name output.
 */
using PrivaNia.Audio;
using PrivaNia.Common;
using PrivaNia.DataHandling;
using PrivaNia.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PrivaNia.Presentation
{
    /// <summary>
    /// Presenter that manages the story naming step of story creation.
    /// </summary>
    public class StoryNamerPresenter : Presenter<StoryNamerView>
    {
        /// <summary>
        /// Null until the user continues or confirms returning; the view copies it into its name
        /// data only when it has been set.
        /// </summary>
        public StoryNameEdition StoryNameEditionOutput { get; private set; }

        private readonly IStorySaver storySaver;
        private readonly StoryEdition storyEdition;

        /// <summary>
        /// Stays null until the first edit, so continuing without typing anything saves the default
        /// title.
        /// </summary>
        private string nameChosen = null;

        private const string defaultStoryName = "(historia sin título)";

        public StoryNamerPresenter(StoryNamerView view, StoryEdition storyEdition, bool firstStory) : base(view)
        {
            storySaver = DataSavingUtility.CreateStorySaverForPlatform();
            this.storyEdition = storyEdition;
            
            if (firstStory)
                view.EnableAchievementsTutorial();


            SetInitialScreen();
        }

        protected override void AddViewListeners()
        {
            view.OnStoryNameChanged += OnChangeStoryName;
            view.OnContinued += OnContinue;
            view.OnReturned += OnReturn;
        }

        protected override void RemoveViewListeners()
        {
            view.OnStoryNameChanged -= OnChangeStoryName;
            view.OnContinued -= OnContinue;
            view.OnReturned -= OnReturn;
        }

        protected override void SetInitialScreen()
        {
            view.ShowScreen(StoryNamerScreen.StoryNamer);
        }

        private void OnChangeStoryName(string newName)
        {
            nameChosen = newName;
        }

        private void OnContinue()
        {
            // Null, empty or whitespace-only text such as "   " is replaced by the default title
            // before it is stored or saved.
            if (string.IsNullOrEmpty(nameChosen) || string.IsNullOrWhiteSpace(nameChosen))
                nameChosen = defaultStoryName;

            // The output is set before the save is attempted, so it already holds the name when
            // the update fails and the error is shown.
            StoryNameEditionOutput = new StoryNameEdition() { storyName = nameChosen };

            view.ShowLoading();

            storySaver.UpdateStory(storyEdition.storyId, nameChosen, () =>
            {
                view.HideLoading();
                view.Finalize(StoryNamerEndMessage.Continued);
            },
            () =>
            {
                view.HideLoading();
                view.ShowStoryUpdateError();
            });
        }

        private void OnReturn()
        {
            // The return only happens if the user accepts the confirmation; declining leaves the
            // presenter and its output unchanged.
            view.ShowLoseChangesConfirmation(OnConfirmReturn);
        }

        private void OnConfirmReturn()
        {
            StoryNameEditionOutput = new StoryNameEdition();
            view.Finalize(StoryNamerEndMessage.Returned);
        }
    }
}
