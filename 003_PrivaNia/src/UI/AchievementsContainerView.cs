/*
 * At start, fills its own transform with one achievement view per entry of the global achievements
 * asset, setting the text and locked state of each view.
 */
using UnityEngine;

namespace PrivaNia.UI
{
    public class AchievementsContainerView : MonoBehaviour
    {
        [Header("Content")]
        [SerializeField] private AchievementView achievementPrefab;

        [Header("Input Data")]
        [SerializeField] private GlobalAchievementsData achievementsData;

        private void Start()
        {
            if (achievementsData == null) return;

            SetupAchievements(achievementsData.GlobalAchievements);
        }

        private void SetupAchievements(GlobalAchievementData[] achievements)
        {
            // A missing asset or a missing array returns early and leaves the container empty.
            if (achievements == null) return;

            for(int i = 0; i < achievements.Length; i++)
            {
                // Children are only added, never removed, so each call appends a full set of
                // views.
                var view = Instantiate(achievementPrefab, transform);
                view.SetText(achievements[i].title, achievements[i].text);

                if (achievements[i].unlocked) view.ShowUnlocked();
                else view.ShowLocked();
            }
        }
    }
}
