namespace PrivaNia.Presentation
{
    /// <summary>
    /// How the ScenarioCatalog view finished; the navigator routes by the member's name.
    /// </summary>
    public enum ScenarioCatalogEndMessage
    {
        SelectedScenario,
        Returned
    }
}
