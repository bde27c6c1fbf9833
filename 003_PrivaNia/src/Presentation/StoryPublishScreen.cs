namespace PrivaNia.Presentation
{
    /// <summary>
    /// The screens of the StoryPublish view, by their index in the view's screens array.
    /// </summary>
    public enum StoryPublishScreen
    {
        StoryPublish
    }
}
