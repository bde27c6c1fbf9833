/*
 * Serializable link between a story and an objective, with its creation time kept as a string.
 */
using System;

namespace PrivaNia.Communication.Model
{
    [Serializable]
    public class StoryObjective
    {
        public int id;
        public int objective_id;
        public int story_id;
        public string created_at;
    }
}
