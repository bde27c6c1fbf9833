namespace PrivaNia.Presentation
{
    /// <summary>
    /// How the ImmersiveStage view finished; the navigator routes by the member's name.
    /// </summary>
    public enum ImmersiveStageEndMessage
    {
        SelectedChangeScenario,
        SelectedAddMusic,
        SelectedAddElement,
        SelectedAddCharacter,
        SelectedEditCharacter,
        SelectedShowCharactersSheets,
        SelectedShowActivity,
        SelectedShowAchievements,
        SelectedShowHelp,
        Completed,
        Returned
    }
}
