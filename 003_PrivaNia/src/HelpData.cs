/*
 * Help story event carrying a title, an audio clip, a stage from 0 to 2 and a start-of-list flag.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Story Events/Help", fileName = "Help Data", order = 0)]
    public class HelpData : StoryEventData
    {
        public string title;
        public AudioClip audio;
        [Range(0, 2)]
        public int stage;
        public bool shouldAppearOnListFromStart;
    }
}
