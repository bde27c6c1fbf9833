namespace PrivaNia.Achievements
{
    /// <summary>
    /// How a property's value is compared with its activation value.
    /// </summary>
    public enum ActivationCondition
    {
        ActiveIfEqualsTo,
        ActiveIfGreaterThan
    }
}
