using PrivaNia.DataHandling.Offline;

namespace PrivaNia.DataHandling
{
    /// <summary>
    /// Both factories build offline helpers, tied to whichever credential AuthenticatorOffline last
    /// set.
    /// </summary>
    public static class DataSavingUtility
    {
        public static IStorySaver CreateStorySaverForPlatform()
        {
            // If no user has registered or logged in yet, the credential passed here is null.
            var storySaver = new StorySaverOffline(AuthenticatorOffline.LoggedUserCredential);

            return storySaver;
        }

        public static IStoryLoader CreateStoryLoaderForPlatform()
        {
            var storyLoader = new StoryLoaderOffline(AuthenticatorOffline.LoggedUserCredential);

            return storyLoader;
        }
    }
}
