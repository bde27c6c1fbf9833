namespace PrivaNia
{
    /// <summary>
    /// The views the navigator loads, each a key of the navigation data.
    /// </summary>
    public enum ViewKind
    {
        NONE,
        Login,
        Navigation,
        StoryStarter,
        StoryNamer,
        AddCharacter,
        CharacterEditor,
        CharacterSheets,
        ScenarioCatalog,
        ImmersiveStage,
        ElementCatalog,
        MusicCatalog,
        ActivityFullDetails,
        Achievements,
        Help,
        StageSummary,
        StorySummary,
        StoryChanges,
        StoryEnd,
        StoryPublish,
        ExportTool
    }
}
