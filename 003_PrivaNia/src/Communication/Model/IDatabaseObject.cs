namespace PrivaNia.Communication.Model
{
    /// <summary>
    /// A record known to the server's database by its id and name.
    /// </summary>
    public interface IDatabaseObject
    {
        int Id { get; }

        string Name { get; }
    }
}
