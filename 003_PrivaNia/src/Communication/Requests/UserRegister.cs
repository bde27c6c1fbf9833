using System;

namespace PrivaNia.Communication.Requests
{
    /// <summary>
    /// Register body; the student sends only the name.
    /// </summary>
    [Serializable]
    public class UserRegister
    {
        public string name;
    }
}
