namespace PrivaNia.Presentation
{
    /// <summary>
    /// The screens of the AddCharacter view, by their index in the view's screens array.
    /// </summary>
    public enum AddCharacterScreen
    {
        AddCharacter
    }
}
