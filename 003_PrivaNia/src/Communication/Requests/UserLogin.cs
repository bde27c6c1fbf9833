/*
 * Serializable login request that carries only a name code.
 */
using System;

namespace PrivaNia.Communication.Requests
{
    [Serializable]
    public class UserLogin
    {
        public string name_code;
    }


}
