namespace PrivaNia.Common
{
    /// <summary>
    /// How ConditionalDrawAttribute compares a member with its values.
    /// </summary>
    public enum ComparisonType
    {
        Equals
    }
}
