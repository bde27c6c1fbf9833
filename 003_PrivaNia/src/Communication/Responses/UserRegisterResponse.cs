/*
 * Carries the registration data; Register stores its access_token as the bearer Authorization
 * header.
 */
using System;
using PrivaNia.Communication.Model;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class UserRegisterResponse : Response
    {
        public Register register;
    }

}
