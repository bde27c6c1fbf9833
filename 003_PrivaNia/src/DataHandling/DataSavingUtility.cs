/*
 * Hands out the offline story saver and loader, each built with the credential
 * AuthenticatorOffline recorded at the last successful register or login, which stays null until
 * then.
 */
using PrivaNia.DataHandling.Offline;

namespace PrivaNia.DataHandling
{
    public static class DataSavingUtility
    {
        public static IStorySaver CreateStorySaverForPlatform()
        {
            return new StorySaverOffline(AuthenticatorOffline.LoggedUserCredential);
        }

        public static IStoryLoader CreateStoryLoaderForPlatform()
        {
            return new StoryLoaderOffline(AuthenticatorOffline.LoggedUserCredential);
        }
    }
}
