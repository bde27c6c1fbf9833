namespace PrivaNia
{
    /// <summary>
    /// How far a story has come, in order.
    /// </summary>
    public enum StoryProgressState
    {
        NotStarted,
        EditingFirstStage,
        EditingSecondStage,
        EditingThirdStage,
        Finished
    }
}
