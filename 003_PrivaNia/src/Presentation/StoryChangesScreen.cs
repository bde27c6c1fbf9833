namespace PrivaNia.Presentation
{
    /// <summary>
    /// The screens of the StoryChanges view, by their index in the view's screens array.
    /// </summary>
    public enum StoryChangesScreen
    {
        StoryChanges
    }
}
