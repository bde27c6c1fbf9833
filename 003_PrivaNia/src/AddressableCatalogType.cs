namespace PrivaNia
{
    /// <summary>
    /// The addressable content catalogs; an AddressableCatalogData's id is its type.
    /// </summary>
    public enum AddressableCatalogType
    {
    }
}
