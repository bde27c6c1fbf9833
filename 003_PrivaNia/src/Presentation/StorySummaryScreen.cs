namespace PrivaNia.Presentation
{
    /// <summary>
    /// The screens of the StorySummary view, by their index in the view's screens array.
    /// </summary>
    public enum StorySummaryScreen
    {
        StorySummary
    }
}
