namespace PrivaNia
{
    /// <summary>
    /// Whether a scenario is set by day or by night.
    /// </summary>
    public enum ScenarioType
    {
        Day,
        Night
    }
}
