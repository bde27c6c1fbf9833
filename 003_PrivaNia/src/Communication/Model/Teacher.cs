/*
 * Serializable teacher record in which is_admin and active are int flags rather than bools.
 */
using System;

namespace PrivaNia.Communication.Model
{
    [Serializable]
    public class Teacher
    {
        public int id;
        public string name;
        public string code;
        public string email;
        public int is_admin;
        public int active;
    }
}
