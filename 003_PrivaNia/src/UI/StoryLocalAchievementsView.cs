/*
 * Fills the stars of each story step view from a flat list of unlocked flags, read once in Start.
 */
using PrivaNia.Presentation;
using UnityEngine;

namespace PrivaNia.UI
{

    public class StoryLocalAchievementsView : MonoBehaviour
    {
        [Header("Parts")]
        [SerializeField]
        private StepLocalAchievementsView[] storyStructXsViews = null;

        [Header("Input Data")]
        [SerializeField]
        private LocalAchievementsStatusData localAchievementsStatusData = null;

        private void Start()
        {
            // Missing data only logs a warning, and no star is changed.
            if (localAchievementsStatusData == null || localAchievementsStatusData.data == null || localAchievementsStatusData.data.unlocked == null)
            {
                Debug.LogWarning("No local achievements status data set", gameObject);
            }
            else
            {
                // The flags are laid out step by step; with three achievements per stage, for
                // example, index 7 becomes step 2, star 1.
                for(int i = 0; i < localAchievementsStatusData.data.unlocked.Length; i++)
                {
                    bool state = localAchievementsStatusData.data.unlocked[i];
                    ChangeStarStateFromStep(i / StoryData.LocalAchievementsPerStage, i % StoryData.LocalAchievementsPerStage, state);
                }
            }
        }

        public void ChangeStarStateFromStep(int indexStep, int indexStar, bool fill)
        {
            // Flags for steps beyond the view array are ignored; the star index is passed on
            // without a check.
            if(indexStep >= 0 && indexStep < storyStructXsViews.Length)
            {
                storyStructXsViews[indexStep].ToggleStar(indexStar, fill);
            }
        }
    }
}
