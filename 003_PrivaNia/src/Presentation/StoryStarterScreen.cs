namespace PrivaNia.Presentation
{
    /// <summary>
    /// The screens of the StoryStarter view, by their index in the view's screens array.
    /// </summary>
    public enum StoryStarterScreen
    {
        Welcome,
        ActivityDetails
    }
}
