/*
 * Help screen presenter: shows the help center when it is constructed and finalizes with Returned
 * when the view raises OnReturned.
 */
namespace PrivaNia.Presentation
{
    public class HelpPresenter : Presenter<HelpView>
    {
        private readonly StoryEdition storyEdition;

        #region Constructor Method
        public HelpPresenter(HelpView view, StoryEdition storyEdition) : base(view)
        {
            this.storyEdition = storyEdition;

            SetInitialScreen();
        }
        #endregion

        #region Abstract Methods
        protected override void AddViewListeners()
        {
            view.OnReturned += OnReturn;
        }

        protected override void RemoveViewListeners()
        {
            view.OnReturned -= OnReturn;
        }

        protected override void SetInitialScreen()
        {
            view.ShowScreen(HelpScreen.HelpCenter);
        }
        #endregion

        #region Lifecycle Methods
        /// <summary>
        /// Ends the help screen with the Returned message.
        /// </summary>
        void OnReturn()
        {
            view.Finalize(HelpEndMessage.Returned);
        }
        #endregion
    }
}
