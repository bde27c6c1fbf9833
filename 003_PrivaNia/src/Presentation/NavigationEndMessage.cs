namespace PrivaNia.Presentation
{
    /// <summary>
    /// How the Navigation view finished; the navigator routes by the member's name.
    /// </summary>
    public enum NavigationEndMessage
    {
        StartedNewStory,
        ContinuedInterruptedStory,
        EditedExistingStoryFirstStage,
        EditedExistingStorySecondStage,
        EditedExistingStoryThirdStage,
        ContinuedFromFirstStage,
        ContinuedFromSecondStage,
        ContinuedFromThirdStage,
        ContinuedCompletedStory
    }
}
