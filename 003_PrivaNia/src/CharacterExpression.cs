namespace PrivaNia
{
    /// <summary>
    /// A face's expression; its value indexes the expression sprites and buttons, and None marks a character without one.
    /// </summary>
    public enum CharacterExpression
    {
        None = -1,
        Happy,
        Sad,
        Angry,
        Surprised,
        Scared,
        Thoughtful,
        COUNT
    }
}
