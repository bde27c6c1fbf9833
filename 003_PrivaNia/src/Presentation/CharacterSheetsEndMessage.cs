namespace PrivaNia.Presentation
{
    /// <summary>
    /// How the CharacterSheets view finished; the navigator routes by the member's name.
    /// </summary>
    public enum CharacterSheetsEndMessage
    {
        Continued,
        ContinuedFromSingleSheet,
        Returned
    }
}
