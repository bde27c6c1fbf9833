namespace PrivaNia.Presentation
{
    /// <summary>
    /// How the MusicCatalog view finished; the navigator routes by the member's name.
    /// </summary>
    public enum MusicCatalogEndMessage
    {
        AddedMusic,
        Returned
    }
}
