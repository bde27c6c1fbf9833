/*
 * Serializable achievement with an id, a title and a description.
 */
using System;

namespace PrivaNia.Communication.Model
{
    [Serializable]
    public class StudentAchievement
    {
        public int id;
        public string title;
        public string description;
    }
}
