namespace PrivaNia.Presentation
{
    /// <summary>
    /// The screens of the ImmersiveStage view, by their index in the view's screens array.
    /// </summary>
    public enum ImmersiveStageScreen
    {
        ImmersiveStage
    }
}
