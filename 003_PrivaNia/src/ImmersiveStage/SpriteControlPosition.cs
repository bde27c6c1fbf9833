namespace PrivaNia.ImmersiveStage
{
    /// <summary>
    /// The corner handle that resizes a figure.
    /// </summary>
    public enum SpriteControlPosition
    {
        TopRight,
        TopLeft,
        BottomRight,
        BottomLeft
    }
}
