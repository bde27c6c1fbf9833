namespace PrivaNia.ImmersiveStage
{
    /// <summary>
    /// What a figure on the stage is: a character, or an element.
    /// </summary>
    public enum StageObjectType
    {
        Character,
        Element
    }
}
