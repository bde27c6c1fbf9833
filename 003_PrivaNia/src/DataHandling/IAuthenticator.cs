using System;
using PrivaNia.Communication.Responses;

namespace PrivaNia.DataHandling
{
    /// <summary>
    /// Registers and logs in a user; a login refused by name code goes to errorCodeOutput.
    /// </summary>
    public interface IAuthenticator
    {
        void Register(string name, Action<UserRegisterResponse> output, Action<Exception> errorOutput);

        void Login(string nameCode, Action<UserLoginResponse> output, Action<string> errorCodeOutput, Action<Exception> errorOutput);
    }
}
