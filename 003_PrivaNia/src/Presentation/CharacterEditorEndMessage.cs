namespace PrivaNia.Presentation
{
    /// <summary>
    /// How the CharacterEditor view finished; the navigator routes by the member's name.
    /// </summary>
    public enum CharacterEditorEndMessage
    {
        AddedCharacter,
        EditedIncompleteCharacter,
        EditedCompleteCharacter,
        Returned
    }
}
