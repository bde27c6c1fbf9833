namespace PrivaNia
{
    /// <summary>
    /// Opens an address or a file in the system's browser or viewer.
    /// </summary>
    public interface IUrlOpener
    {
        void OpenUrl(string url);
    }
}
