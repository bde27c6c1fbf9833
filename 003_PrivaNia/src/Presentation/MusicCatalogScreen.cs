namespace PrivaNia.Presentation
{
    /// <summary>
    /// The screens of the MusicCatalog view, by their index in the view's screens array.
    /// </summary>
    public enum MusicCatalogScreen
    {
        MusicCatalog
    }
}
