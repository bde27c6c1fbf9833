namespace PrivaNia
{
    /// <summary>
    /// What an items menu does with a navigation button at the end of its items.
    /// </summary>
    public enum NavigationLimitType
    {
        GrayOut,
        Deactivate
    }
}
