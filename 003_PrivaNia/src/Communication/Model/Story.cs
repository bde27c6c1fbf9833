/*
 * Serializable story with its owning student and linked activity. It also holds lists of the
 * story's phases, characters and objectives.
 */
using System;
using System.Collections.Generic;

namespace PrivaNia.Communication.Model
{
    [Serializable]
    public class Story
    {
        public int id;
        public string thumbnail_url;
        public string name;
        public Student student;
        public Activity activity;
        public List<Phase> story_phase;
        public List<StoryCharacter> story_characters;
        public List<StoryObjective> story_objectives;
    }
}
