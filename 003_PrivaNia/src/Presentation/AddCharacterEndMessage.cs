namespace PrivaNia.Presentation
{
    /// <summary>
    /// How the AddCharacter view finished; the navigator routes by the member's name.
    /// </summary>
    public enum AddCharacterEndMessage
    {
        Continued,
        SelectedCharacterSlot,
        Returned
    }
}
