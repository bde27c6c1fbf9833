/*
 * Drives an AchievementView by hand for testing: one method fills it with a fixed sample title and
 * body text, and another switches it between the locked and the unlocked display.
 */
using PrivaNia.UI;
using UnityEngine;


namespace PrivaNia.Tests
{
    public class AchievementTest : MonoBehaviour
    {
        [SerializeField]
        private AchievementView achievementView;
        
        public void FillWithData()
        {
            achievementView.SetText("Ejemplo", "Lorem ipsum Lorem ipsum Lorem ipsum Lorem ipsum");
        }
        
        public void ToggleLockUnlock(bool isLock)
        {
            if (isLock)
            {
                achievementView.ShowLocked();
            }
            else
            {
                achievementView.ShowUnlocked();
            }
        }
    }
}
