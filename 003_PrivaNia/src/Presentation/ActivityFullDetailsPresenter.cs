/*
 * Presenter for the activity details screen: given a non-null activity it has the view fill in the
 * details before showing the single screen, and it finalizes with Returned when the view signals a
 * return.
 */
namespace PrivaNia.Presentation
{
    public class ActivityFullDetailsPresenter : Presenter<ActivityFullDetailsView>
    {
        public ActivityFullDetailsPresenter(ActivityFullDetailsView view, Communication.Model.Activity activity): base(view)
        {
            // A null activity skips the fill-in, so the fields keep whatever the view already
            // shows.
            if (activity != null)
                view.LoadActivityDetails(activity);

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
            view.ShowScreen(ActivityFullDetailsScreen.ActivityFullDetails);
        }

        private void OnReturn()
        {
            view.Finalize(ActivityFullDetailsEndMessage.Returned);
        }
    }
}
