/*
 * Factory that returns a new UnityDefaultUrlOpener as the IUrlOpener on every call.
 */
namespace PrivaNia
{
    public static class UrlOpenerCreator
    {
        public static IUrlOpener Create()
        {
            return new UnityDefaultUrlOpener();
        }
    }
}
