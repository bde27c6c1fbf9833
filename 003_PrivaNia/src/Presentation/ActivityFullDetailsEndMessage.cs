namespace PrivaNia.Presentation
{
    /// <summary>
    /// How the ActivityFullDetails view finished; the navigator routes by the member's name.
    /// </summary>
    public enum ActivityFullDetailsEndMessage
    {
        Returned
    }
}
