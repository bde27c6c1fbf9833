/*
 * Shows or hides one star object by index; indexes outside the array are ignored.
 */
using UnityEngine;

namespace PrivaNia.UI
{
    public class StepLocalAchievementsView : MonoBehaviour
    {
        [SerializeField] private GameObject[] stars = null;

        public void ToggleStar(int index, bool value = true)
        {
            if (index >= 0 && index < stars.Length)
            {
                stars[index].SetActive(value);
            }
        }
    }
}
