namespace PrivaNia.Presentation
{
    /// <summary>
    /// How the StoryNamer view finished; the navigator routes by the member's name.
    /// </summary>
    public enum StoryNamerEndMessage
    {
        Continued,
        Returned
    }
}
