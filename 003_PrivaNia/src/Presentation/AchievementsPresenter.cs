/*
 * Drives the achievements screen: the constructor shows its only screen, and a return signal from
 * the view is answered by finalizing the view with the Returned end message.
 */
namespace PrivaNia.Presentation
{
    public class AchievementsPresenter : Presenter<AchievementsView>
    {
        public AchievementsPresenter(AchievementsView view) : base(view)
        {
            SetInitialScreen();
        }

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
            view.ShowScreen(AchievementsScreen.Achievements);
        }

        private void OnReturn()
        {
            view.Finalize(AchievementsEndMessage.Returned);
        }
    }
}
