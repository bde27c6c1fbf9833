namespace PrivaNia.Presentation
{
    /// <summary>
    /// How the Login view finished; the navigator routes by the member's name.
    /// </summary>
    public enum LoginEndMessage
    {
        Registered,
        LoggedIn
    }
}
