/*
 * Editor-created asset that groups global achievement assets into one serialized array.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Story Events/Global Achievements", fileName = "Global Achievement Data")]
    public class GlobalAchievementsData : ScriptableObject
    {
        public GlobalAchievementData[] GlobalAchievements;
    }
}
