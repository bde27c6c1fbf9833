namespace PrivaNia.Presentation
{
    /// <summary>
    /// The screens of the Navigation view, by their index in the view's screens array.
    /// </summary>
    public enum NavigationScreen
    {
        NONE = -1,
        Gallery,
        StoryInterrupted,
        StoryView
    }
}
