namespace PrivaNia.Presentation
{
    /// <summary>
    /// How the StorySummary view finished; the navigator routes by the member's name.
    /// </summary>
    public enum StorySummaryEndMessage
    {
        Exited,
        ContinuedToSecondStage,
        ContinuedToThirdStage,
        SelectedEditFirstStage,
        SelectedEditSecondStage,
        SelectedEditThirdStage
    }
}
