/*
 * Serializable request bodies for stories, story characters, story objectives and achievements.
 * StoryRequest carries a _method string and a name, and ActivityLinkedStoryRequest adds an
 * activity id to it.
 */
using System;
using UnityEngine;

namespace PrivaNia.Communication.Requests
{
    [Serializable]
    public class StoryRequest
    {
        public string _method;
        public string name;
    }

    [Serializable]
    public class ActivityLinkedStoryRequest : StoryRequest
    {
        public int activity_id;
    }

    [Serializable]
    public class StoryCharacterRequest
    {
        public string name;
        public string age;
        public string likes;
        public string dislikes;
        public string other;
        public int slot_index;
        public int story_id;
        /// <summary>
        /// Each optional reference id starts at -1, so a field that is never assigned is sent as -1
        /// rather than 0.
        /// </summary>
        public int character_contexture_id = -1;
        public string skin_color;
        public string hair_color;
        public int character_face_id = -1;
        public int character_head_id = -1;
        public int character_body_id = -1;
        public int character_expression_id = -1;
        public int asset_id = -1;
        /// <summary>
        /// The thumbnail and icon travel as raw bytes, each with its own file name.
        /// </summary>
        public byte[] thumb;
        public byte[] icon;
        public string thumb_file_name;
        public string icon_file_name;
    }

    [Serializable]
    public class StoryObjectiveRequest
    {
        public int story_id;
        public int objective_id;
    }

    [Serializable]
    public class StudentAchievementRequest
    {
        public int archievement_id;
    }
}
