/*
 * Creates an offline content exporter bound to the offline authenticator's static logged-user
 * credential.
 */
namespace PrivaNia.DataHandling
{
    public static class ContentExporterCreator
    {
        public static IContentExporter GetContentExporter()
        {
            return new PrivaNia.DataHandling.Offline.ContentExporterOffline(PrivaNia.DataHandling.Offline.AuthenticatorOffline.LoggedUserCredential);
        }
    }
}
