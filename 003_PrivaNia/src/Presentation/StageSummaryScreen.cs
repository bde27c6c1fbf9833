namespace PrivaNia.Presentation
{
    /// <summary>
    /// The screens of the StageSummary view, by their index in the view's screens array.
    /// </summary>
    public enum StageSummaryScreen
    {
        StageSummary
    }
}
