/*
 * Checks the on-screen notification queue in two cases: achievements unlocked through the events
 * manager's properties, and global achievement notifications added straight to the notification
 * manager. Time is moved on with frames and timed runs so cards can appear. The visible titles are
 * then read back in queue order.
 */
using System.Linq;
using PrivaNia.Example;
using PrivaNia.Presentation;
using TMPro;
using UnityEngine;
using Xunit;

namespace PrivaNia.Tests.StoryViews
{
    public class NotificationTests : AppTest
    {
        /// <summary>The notifications on screen, in their queue's order.</summary>
        private static Notification[] Cards() => GameObject.Find("Active Notifications").GetComponentsInChildren<Notification>();

        /// <summary>
        /// Only titles of cards not hidden are kept, so closed cards and cards still waiting are
        /// left out.
        /// </summary>
        private static string[] Shown() => Cards().Where(card => !card.IsHidden()).Select(card => ((TMP_Text)Host.Get(card, "titleText")).text).ToArray();

        [Fact]
        public void AnAchievementUnlocksOnceWhenAPropertyMakesAllItsPropertiesActiveAndShowsItsHelpOrStar()
        {
            StartApp();
            Host.Frame();
            // A fresh status object replaces the shared one, so the later check of its flags only
            // sees what this test unlocks.
            var status = App.Shared<LocalAchievementsStatusData>().data = new LocalAchievementsStatus();
            var achievements = StoryEventsManager.Instance.AchievementManager;

            // 15Words is set twice, before and after the other properties change, yet only one
            // star notification is expected.
            achievements.GetProperty("15Words").Value = 16;
            achievements.GetProperty("EnterImmersiveStageStage1").Value = 1;
            achievements.GetProperty("15Words").Value = 20;
            achievements.GetProperty("TimeIdle60").Value = 61;
            Host.RunSeconds(0.6f);

            Assert.Equal(new[] { "¡Ganaste una estrella!", "Ayuda 4" }, Shown());
            Assert.Equal("ayuda_4", AudioSource.History.Last().Clip.name);
            Assert.Equal("Objetivo cumplido: <b>un objetivo de la etapa 1</b>", ((TMP_Text)Host.Get(Cards()[0], "descriptionText")).text);
            // Of the nine star flags only index 0 is expected set.
            Assert.Equal(Enumerable.Range(0, 9).Select(star => star == 0), status.unlocked);
            Assert.True(StoryEventsManager.Instance.GetLocalAchievement(0).Unlocked);
        }

        [Fact]
        public void AtMostFiveNotificationsShowAndTheRestWaitTheirTurnAlsoAfterAPauseAndACardClosesWithItsButtonOnceShown()
        {
            StartApp();
            Host.Frame();
            var notifications = NotificationManager.instance;
            notifications.AddGlobalAchievementNotification("Logro 1", "");
            Host.Frame();
            // Clicking close one frame after the card is added does not remove it: Logro 1 is
            // still shown after the run below.
            Person.Click(Cards()[0], "closeButton");
            // While paused, the six notifications added next are queued and none shows.
            notifications.PauseNotifications();
            for (int i = 2; i <= 7; i++)
                notifications.AddGlobalAchievementNotification("Logro " + i, "");
            Host.RunSeconds(0.6f);
            Assert.Equal(new[] { "Logro 1" }, Shown());

            notifications.ResumeNotifications();
            Host.RunSeconds(0.6f);
            // Resuming shows at most five cards, so Logro 6 and Logro 7 keep waiting.
            Assert.Equal(new[] { "Logro 1", "Logro 2", "Logro 3", "Logro 4", "Logro 5" }, Shown());

            var first = Cards()[0];
            Person.Click(first, "closeButton");
            // Closing a shown card frees a place; after 1.2 s Logro 6 fills it while Logro 7 still
            // waits.
            Host.RunSeconds(1.2f);
            Assert.Equal(new[] { "Logro 2", "Logro 3", "Logro 4", "Logro 5", "Logro 6" }, Shown());
            Assert.False(first.gameObject.activeSelf);
        }
    }
}
