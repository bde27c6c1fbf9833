namespace PrivaNia.Presentation
{
    /// <summary>
    /// How the StageSummary view finished; the navigator routes by the member's name.
    /// </summary>
    public enum StageSummaryEndMessage
    {
        ContinuedToNextStage,
        ContinuedToFinish,
        Returned,
        SelectedHelp
    }
}
