namespace PrivaNia.Presentation
{
    /// <summary>
    /// The screens of the ScenarioCatalog view, by their index in the view's screens array.
    /// </summary>
    public enum ScenarioCatalogScreen
    {
        ScenarioCatalog
    }
}
