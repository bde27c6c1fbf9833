/*
 * Response types for stories, story characters and achievements. Each one adds its payload field
 * to the success flag and message from Response. Both post responses for objectives and
 * achievements carry a StudentAchievement in a field spelled archievement.
 */
using System;
using System.Collections.Generic;
using PrivaNia.Communication.Model;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class GetStoriesResponse : Response
    {
        public List<Story> stories;
    }

    [Serializable]
    public class GetStoryResponse : Response
    {
        public Story story;
    }

    [Serializable]
    public class PostStoryResponse : Response
    {
        public Story story;
    }

    [Serializable]
    public class GetStoryCharactersResponse : Response
    {
        public List<StoryCharacter> story_characters;
    }

    [Serializable]
    public class PostStoryCharacterResponse : Response
    {
        public StoryCharacter story_character;
    }

    [Serializable]
    public class PostStoryObjectiveResponse : Response
    {
        /// <summary>
        /// Posting a story objective returns an achievement record, not a StoryObjective.
        /// </summary>
        public StudentAchievement archievement;
    }

    [Serializable]
    public class GetStudentAchievementsResponse : Response
    {
        public List<StudentAchievement> achievements;
    }

    [Serializable]
    public class PostStudentAchievementResponse : Response
    {
        public StudentAchievement archievement;
    }

}
