namespace PrivaNia.Presentation
{
    /// <summary>
    /// The screens of the StoryNamer view, by their index in the view's screens array.
    /// </summary>
    public enum StoryNamerScreen
    {
        StoryNamer
    }
}
