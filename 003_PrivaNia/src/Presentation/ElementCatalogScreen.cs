namespace PrivaNia.Presentation
{
    /// <summary>
    /// The screens of the ElementCatalog view, by their index in the view's screens array.
    /// </summary>
    public enum ElementCatalogScreen
    {
        ElementCatalog
    }
}
