/*
 * Local achievement event with a string id, plus a stage and a star number that both range from 0
 * to 2 and together locate its status slot.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Story Events/Local Achievement", fileName = "Local Achievement Data", order = 1)]
    public class LocalAchievementData : StoryEventData
    {
        public string id;
        [Range(0, 2)]
        public int stage;
        [Range(0, 2)]
        public int starNumber;
    }
}
