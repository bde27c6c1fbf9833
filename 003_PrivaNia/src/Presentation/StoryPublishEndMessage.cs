namespace PrivaNia.Presentation
{
    /// <summary>
    /// How the StoryPublish view finished; the navigator routes by the member's name.
    /// </summary>
    public enum StoryPublishEndMessage
    {
        SelectedViewStory,
        Exited,
        Continued,
        SelectedDownloadCharacters
    }
}
