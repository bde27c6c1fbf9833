namespace PrivaNia
{
    /// <summary>
    /// A character's body: three humanoid types and the abstract (object) one; the loops over 0 to 3 cover them all.
    /// </summary>
    public enum BodyType
    {
        Child,
        Adult,
        Elder,
        Abstract,
        COUNT
    }
}
