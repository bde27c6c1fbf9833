namespace PrivaNia.Presentation
{
    /// <summary>
    /// How the StoryChanges view finished; the navigator routes by the member's name.
    /// </summary>
    public enum StoryChangesEndMessage
    {
        Continued,
        WentSomewhere,
        FoundSomeone,
        FoundSomething,
        Returned
    }
}
