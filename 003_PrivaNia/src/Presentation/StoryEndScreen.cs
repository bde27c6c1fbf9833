namespace PrivaNia.Presentation
{
    /// <summary>
    /// The screens of the StoryEnd view, by their index in the view's screens array.
    /// </summary>
    public enum StoryEndScreen
    {
        StoryEnd
    }
}
