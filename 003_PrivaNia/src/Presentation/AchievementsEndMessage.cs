namespace PrivaNia.Presentation
{
    /// <summary>
    /// How the Achievements view finished; the navigator routes by the member's name.
    /// </summary>
    public enum AchievementsEndMessage
    {
        Returned
    }
}
