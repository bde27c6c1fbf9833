/*
 * Serializable task of an activity, tied to a phase number.
 */
using System;

namespace PrivaNia.Communication.Model
{
    [Serializable]
    public class Task
    {
        public int id;
        public int activity_id;
        public int phase;
        public string title;
    }
}
