namespace PrivaNia
{
    /// <summary>
    /// The element catalog's categories, in the order of its category buttons.
    /// </summary>
    public enum ElementCategory
    {
        Animals,
        Plants,
        Food,
        Toys,
        Vehicles,
        Buildings,
        Furniture,
        Clothing,
        Tools,
        Instruments,
        Nature,
        Objects,
        COUNT
    }
}
