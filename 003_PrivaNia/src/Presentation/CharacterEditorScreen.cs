namespace PrivaNia.Presentation
{
    /// <summary>
    /// The screens of the CharacterEditor view, by their index in the view's screens array.
    /// </summary>
    public enum CharacterEditorScreen
    {
        NONE = -1,
        BodyType,
        HumanoidEditor,
        ObjectEditor
    }
}
