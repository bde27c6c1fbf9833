/*
 * Story event asset for a global achievement, adding a title that is shown in its notification.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Story Events/Global Achievement", fileName = "Global Achievement Data", order = 2)]
    public class GlobalAchievementData : StoryEventData
    {
        public string title;
    }
}
