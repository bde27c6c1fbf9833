namespace PrivaNia.UI
{
    /// <summary>
    /// The state a story step is shown in.
    /// </summary>
    public enum StepStage
    {
        NONE,
        INPROGRESS,
        COMPLETED
    }
}
