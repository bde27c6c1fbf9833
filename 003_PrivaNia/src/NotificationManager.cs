/*
 * Queues notifications from three pools and limits how many are on screen. Each Add method spawns
 * from its pool, reparents the notification under the active parent, and appends it to the list.
 * Unless paused, it also shows the notification if it sits within the first maxNotificationCount
 * places. When a Notification finishes dismissing, it calls RemoveNotification. That moves it to
 * the inactive parent and starts any hidden ones that moved into range. ResumeNotifications
 * retries the whole list. Notification reaches this manager through the static instance.
 */
using System.Collections.Generic;

using UnityEngine;

namespace PrivaNia
{
    public class NotificationManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Start rather than Awake, so it stays null until the first manager's Start
        /// runs; any later manager destroys its own game object.
        /// </summary>
        public static NotificationManager instance;

        [SerializeField] Transform activeNotificationsParent = null;
        [SerializeField] Transform inactiveNotificationsParent = null;
        [SerializeField] int maxNotificationCount = 5;

        /// <summary>
        /// Every notification not yet fully dismissed, in arrival order; an entry's index decides
        /// whether it may be shown.
        /// </summary>
        List<Notification> notifications = new List<Notification>();

        Pool helpNotificationsPool;
        Pool localAchievementsPool;

        Pool globalAchievementsPool;

        bool isPaused = false;

        [SerializeField] AudioClip localNotificationAudioClip = null;


        const string localAchievementText = "¡Ganaste una estrella!";
        const string localAchievementDescriptionText = "Objetivo cumplido: ";
        private void Awake()
        {
            //Pools deben estar en orden según su type
            Pool[] pools = GetComponents<Pool>();
            // GetComponents returns the Pool components in their order on the game object. The
            // help, local and global pools must therefore be attached in that order, and at least
            // three must exist.
            helpNotificationsPool = pools[0];
            localAchievementsPool = pools[1];
            globalAchievementsPool = pools[2];

        }

        private void Start()
        {
            // If: There is no instance yet.
            if (instance == null)
            {
                instance = this;
            }
            // If: There is already an instance and it's not this notification manager.
            else if (instance != this)
            {
                Destroy(gameObject);
            }
        }

        public void PauseNotifications()
        {
            isPaused = true;
        }

        public void ResumeNotifications()
        {
            isPaused = false;
            // Notify skips entries that are already shown or past the limit, so calling it on
            // every entry is harmless.
            for (int i = 0; i < notifications.Count; i++)
            {
                Notify(notifications[i]);
            }
        }

        public void AddHelpNotification(string title, string description, AudioClip audioClip)
        {
            Notification notification = helpNotificationsPool.Spawn().GetComponent<Notification>();
            AddNotification(notification, title, description, audioClip);
        }

        public void AddLocalAchievementNotification(string description)
        {
            Notification notification = localAchievementsPool.Spawn().GetComponent<Notification>();

            string lowercasedDescription;
            // Only the first character is lowercased, so "Visit the map" becomes "visit the map",
            // bolded after the prefix. A null or empty description, or one already starting
            // lower-case, is used as given.
            if(!string.IsNullOrEmpty(description) && !char.IsLower(description[0]))
                lowercasedDescription = localAchievementDescriptionText + "<b>" + char.ToLower(description[0]) + description.Substring(1) + "</b>";
            else
                lowercasedDescription = localAchievementDescriptionText + "<b>" + description + "</b>";

            AddNotification(notification, localAchievementText, lowercasedDescription, localNotificationAudioClip);
        }

        public void AddGlobalAchievementNotification(string title, string description)
        {
            Notification notification = globalAchievementsPool.Spawn().GetComponent<Notification>();
            AddNotification(notification, title, description);
        }

        void AddNotification(Notification notification, string title, string description, AudioClip audioClip = null)
        {
            notification.transform.SetParent(activeNotificationsParent);

            notifications.Add(notification);
            notification.Init(title, description, audioClip);

            // While paused, the notification is still queued and initialised; ResumeNotifications
            // shows it later.
            if (!isPaused)
                Notify(notification);
        }
        void Notify(Notification notification)
        {

            // Only a notification in the first maxNotificationCount places of the queue is shown;
            // the ones after it are started later by RemoveNotification.
            if (notification.IsHidden() && notifications.IndexOf(notification) < maxNotificationCount)
            {
                notification.StartNotification();
            }
        }

        public void RemoveNotification(Notification notification)
        {
            notifications.Remove(notification);
            notification.transform.SetParent(inactiveNotificationsParent);

            // After a removal, unless paused, hidden notifications in the first
            // maxNotificationCount places are started in queue order.
            for (int i = 0; i < notifications.Count; i++)
            {
                // With maxNotificationCount 5 and six queued, removing the first shifts the sixth
                // to index 4, so it is started here.
                if (!isPaused && notifications[i].IsHidden() && i < maxNotificationCount)
                {
                    notifications[i].StartNotification();
                }
            }
        }

        public void RemoveAllNotifications()
        {
            for(int i = 0; i < notifications.Count; i++)
            {
                // Dismiss only starts the animation, and each entry leaves the list later in its
                // DismissCR, so the list does not shrink during this loop.
                notifications[i].Dismiss();
            }
        }

    }
}
