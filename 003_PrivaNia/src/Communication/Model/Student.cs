/*
 * Serializable student with an id, a name and a name code.
 */
using System;

namespace PrivaNia.Communication.Model
{
    [Serializable]
    public class Student
    {
        public int id;
        public string name;
        public string name_code;
    }
}
