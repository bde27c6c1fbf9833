/*
 * Carries the login data; Login stores its token as the bearer Authorization header.
 */
using System;
using PrivaNia.Communication.Model;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class UserLoginResponse : Response
    {
        public Login login;
    }

}
