namespace PrivaNia.Communication
{
    /// <summary>
    /// The addresses kept in the URLs data asset.
    /// </summary>
    public enum UrlType
    {
        Endpoints,
        Sharing
    }
}
