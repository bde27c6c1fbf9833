namespace PrivaNia.Presentation
{
    /// <summary>
    /// How the Help view finished; the navigator routes by the member's name.
    /// </summary>
    public enum HelpEndMessage
    {
        Returned
    }
}
