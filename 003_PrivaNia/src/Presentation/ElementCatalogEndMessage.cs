namespace PrivaNia.Presentation
{
    /// <summary>
    /// How the ElementCatalog view finished; the navigator routes by the member's name.
    /// </summary>
    public enum ElementCatalogEndMessage
    {
        AddedElement,
        Returned
    }
}
