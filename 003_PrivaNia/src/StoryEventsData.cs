/*
 * Editor-created asset holding the story events that StoryEventsManager matches unlocked
 * achievements against.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Story Events/Story Events Data", fileName = "Story Events Data", order = 100)]
    public class StoryEventsData : ScriptableObject
    {
        public StoryEventData[] EventsData = null;
    }
}
