/*
 * Editor-created asset that groups local achievement assets into one serialized array.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Story Events/Local Achievements", fileName = "Local Achievements Data")]
    public class LocalAchievementsData : ScriptableObject
    {
        public LocalAchievementData[] LocalAchievements;
    }
}
