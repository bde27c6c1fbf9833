namespace PrivaNia.Presentation
{
    /// <summary>
    /// The screens of the Achievements view, by their index in the view's screens array.
    /// </summary>
    public enum AchievementsScreen
    {
        Achievements
    }
}
