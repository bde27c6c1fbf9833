namespace PrivaNia
{
    /// <summary>
    /// The humanoid editor's categories, in the order of its category settings; Skin and Head carry the skin and hair colours.
    /// </summary>
    public enum HumanoidEditorCategory
    {
        Skin,
        Face,
        Head,
        Body,
        Expression,
        COUNT
    }
}
