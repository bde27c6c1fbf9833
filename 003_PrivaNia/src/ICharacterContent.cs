namespace PrivaNia
{
    /// <summary>
    /// Content of a character's body part, known by its id.
    /// </summary>
    public interface ICharacterContent
    {
        int Id { get; }
    }
}
