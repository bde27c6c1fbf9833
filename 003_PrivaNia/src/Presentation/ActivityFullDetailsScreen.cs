namespace PrivaNia.Presentation
{
    /// <summary>
    /// The screens of the ActivityFullDetails view, by their index in the view's screens array.
    /// </summary>
    public enum ActivityFullDetailsScreen
    {
        ActivityFullDetails
    }
}
