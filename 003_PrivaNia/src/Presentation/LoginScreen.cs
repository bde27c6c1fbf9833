namespace PrivaNia.Presentation
{
    /// <summary>
    /// The screens of the Login view, by their index in the view's screens array.
    /// </summary>
    public enum LoginScreen
    {
        Welcome
    }
}
