namespace PrivaNia.Presentation
{
    /// <summary>
    /// The screens of the Help view, by their index in the view's screens array.
    /// </summary>
    public enum HelpScreen
    {
        HelpCenter
    }
}
