namespace PrivaNia.Presentation
{
    /// <summary>
    /// The screens of the CharacterSheets view, by their index in the view's screens array.
    /// </summary>
    public enum CharacterSheetsScreen
    {
        CharacterSheet
    }
}
