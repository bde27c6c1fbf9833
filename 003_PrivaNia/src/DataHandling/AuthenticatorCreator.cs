/*
 * Always supplies a new offline authenticator as the IAuthenticator implementation.
 */
namespace PrivaNia.DataHandling
{
    public static class AuthenticatorCreator
    {
        public static IAuthenticator GetAuthenticator()
        {
            return new PrivaNia.DataHandling.Offline.AuthenticatorOffline();
        }
    }
}
