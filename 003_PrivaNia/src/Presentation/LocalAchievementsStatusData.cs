/*
 * Asset holding one LocalAchievementsStatus, so code referencing the asset reaches the same flags
 * and event.
 */
using UnityEngine;

namespace PrivaNia.Presentation
{
	[CreateAssetMenu(fileName = "Local Achievements Data", menuName = "ScriptableObjects/Inputs-Outputs/Specific/Local Achievements Status Data")]
    public class LocalAchievementsStatusData : ScriptableObject
	{
        public LocalAchievementsStatus data;
    }
}
