namespace PrivaNia.Presentation
{
    /// <summary>
    /// How the StoryEnd view finished; the navigator routes by the member's name.
    /// </summary>
    public enum StoryEndEndMessage
    {
        SelectedShowActivity,
        Continued,
        Exited,
        SelectedEditFirstStage,
        SelectedEditSecondStage,
        SelectedEditThirdStage
    }
}
