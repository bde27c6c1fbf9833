namespace PrivaNia.Common
{
    /// <summary>
    /// What the inspector does with a field whose condition fails.
    /// </summary>
    public enum DisablingType
    {
        ReadOnly,
        DontDraw
    }
}
