/*
 * Shows one achievement entry. Text goes into two fields, and the locked or unlocked state
 * recolors the header, container and description from the matching color asset, with the icon
 * shown only when the entry is unlocked.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace PrivaNia.UI
{
    public class AchievementView : MonoBehaviour
    {
        [Header("Parts")]
        [SerializeField] private TMP_Text titleField = null;
        [SerializeField] private TMP_Text descriptionField = null;
        [SerializeField] private Image header = null;
        [SerializeField] private Image container = null;
        [SerializeField] private GameObject icon = null;

        [Header("Data")]
        [SerializeField] private AchievementStateColorData unlockedColorData = null;
        [SerializeField] private AchievementStateColorData lockedColorData = null;

        public void SetText(string title, string description)
        {
            titleField.SetText(title);
            descriptionField.SetText(description);
        }

        public void ShowUnlocked()
        {
            header.color = unlockedColorData.headerColor;
            container.color = unlockedColorData.containerColor;
            descriptionField.color = unlockedColorData.descriptionTextColor;
            icon.SetActive(true);
        }

        /// <summary>
        /// Sets the same fields as ShowUnlocked, so a view can switch state in either direction
        /// without leftover colors.
        /// </summary>
        public void ShowLocked()
        {
            header.color = lockedColorData.headerColor;
            container.color = lockedColorData.containerColor;
            descriptionField.color = lockedColorData.descriptionTextColor;
            icon.SetActive(false);
        }
    }
}
