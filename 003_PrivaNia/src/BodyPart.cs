namespace PrivaNia
{
    /// <summary>
    /// The parts a humanoid character is made of.
    /// </summary>
    public enum BodyPart
    {
        Head,
        Face,
        Torso,
        Expression,
        COUNT
    }
}
