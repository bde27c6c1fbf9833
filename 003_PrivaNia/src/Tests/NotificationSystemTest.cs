/*
 * Sends test notifications through NotificationManager.instance using two input fields: help and
 * global achievements take a title and a description, while a local achievement takes only the
 * description.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.Tests
{
    public class NotificationSystemTest : MonoBehaviour
    {
        [SerializeField]
        private InputField titleInput = null;
        [SerializeField]
        private InputField descriptionInput = null;

        public void AddHelp()
        {
            // Help notifications are sent with null as their third argument.
            NotificationManager.instance.AddHelpNotification(titleInput.text, descriptionInput.text, null);
        }

        public void AddLocalAchievement()
        {
            NotificationManager.instance.AddLocalAchievementNotification(descriptionInput.text);
        }

        public void AddGlobalAchievement()
        {
            NotificationManager.instance.AddGlobalAchievementNotification(titleInput.text, descriptionInput.text);
        }
    }
}
