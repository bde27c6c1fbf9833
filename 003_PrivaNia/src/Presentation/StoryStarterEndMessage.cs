namespace PrivaNia.Presentation
{
    /// <summary>
    /// How the StoryStarter view finished; the navigator routes by the member's name.
    /// </summary>
    public enum StoryStarterEndMessage
    {
        StartedNewStory,
        Returned
    }
}
