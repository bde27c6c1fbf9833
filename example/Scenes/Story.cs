using System.Linq;
using Fentetor.MouseCursor;
using PrivaNia.Presentation;
using PrivaNia.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.Example
{
    /// <summary>
    /// What the scenes of the main menu, the story's naming, the activity's details, the
    /// achievements and the help centre hold besides their views' blank objects, and the global
    /// achievements the achievements screen lists.
    /// </summary>
    public sealed partial class App
    {
        /// <summary>Story items on each page of the main menu's gallery.</summary>
        private const int GalleryPageSize = 4;

        /// <summary>The cursor over a tab or button that opens: a blank hand that points with the tip of its finger, at its top.</summary>
        private readonly MouseCursorData handCursor = HandCursor();

        partial void SetUpStoryScenes()
        {
            Shared<GlobalAchievementsData>().GlobalAchievements = new[]
            {
                GlobalAchievement("Primera historia", "Terminaste tu primera historia."),
                GlobalAchievement("Gran elenco", "Contaste una historia con cuatro personajes."),
                GlobalAchievement("Estrella completa", "Ganaste todas las estrellas de una historia."),
            };

            SetUp<NavigationView>(view =>
            {
                // The gallery's page of story items; the menu makes its second page from it as it wakes.
                var gallery = Child<ItemViewerMenu>(view, "Gallery");
                var page = new GameObject("Page").AddComponent<RectTransform>();
                page.SetParent(gallery.transform, false);
                for (int i = 0; i < GalleryPageSize; i++)
                    Host.Wire(Child<StoryActivityItem>(page, "Story " + i));
                Host.Set(gallery, "currentPageContainer", page);
                Host.Set(view, "galleryStoriesViewer", Host.Wire(gallery));

                // Three steps of progress and a star for each objective of the three stages.
                Host.Set(view, "storyProgressView", Host.Wire(Host.Set(Child<StoryProgressView>(view, "Progress"), "steps", new StepView[3]), Shared));
                Host.Set(view, "localAchievementsStarsGroup", Host.Wire(Host.Set(Child<StepLocalAchievementsView>(view, "Stars"), "stars",
                    new GameObject[StoryData.StagesCount * StoryData.LocalAchievementsPerStage])));
            });

            // The achievements tutorial waits hidden until the presenter shows it.
            SetUp<StoryNamerView>(view => Host.Set(view, "achievementsTutorial", Hidden(view, "Achievements Tutorial")));

            // The journal's steps of the story's structure and its questions on the difficulty.
            SetUp<ActivityFullDetailsView>(view =>
            {
                var journal = Child<JournalView>(view, "Journal");
                Host.Set(journal, "stepsToggles", new Toggle[3]);
                Host.Set(journal, "difficultyExperienceInputFields", new TMP_InputField[2]);
                Host.Set(view, "journalView", Host.Wire(journal));
            });

            // One entry per global achievement, made from its prefab.
            SetUp<AchievementsView>(view =>
            {
                var entry = Host.Prefab("Achievement", prefab => Host.Wire(prefab.AddComponent<AchievementView>()));
                Host.Wire(Host.Set(Child<AchievementsContainerView>(view, "Achievements"), "achievementPrefab", entry.GetComponent<AchievementView>()), Shared);
            });

            SetUp<HelpView>(view =>
            {
                // A scrolled panel of messages per stage.
                var panels = new ScrollRect[3];
                for (int i = 0; i < panels.Length; i++)
                {
                    panels[i] = Child<ScrollRect>(view, "Messages " + i);
                    panels[i].content = Child<RectTransform>(panels[i], "Content");
                }
                Host.Set(view, "tabsPanels", panels);
                Host.Set(view, "helpMessagePrefab", Host.Prefab("Help Message", prefab => Host.Wire(prefab.AddComponent<HelpMessageContainer>())));

                // A tab per stage, one on at a time, with the hand over it while it opens.
                var group = Child<ToggleGroup>(view, "Tabs");
                var tabs = Enumerable.Range(0, 3).Select(stage => Child<Toggle>(group, "Tab " + stage)).ToArray();
                foreach (var tab in tabs) tab.group = group;
                Host.Set(view, "tabs", tabs);
                Host.Set(view, "mouseCursorChanger", tabs.Select(HandOver).ToArray());

                // The general help of each stage is listed from the start; the story events' help, once unlocked.
                var general = Enumerable.Range(0, 3).Select(stage => HelpFromTheStart(stage, "Ayuda " + (stage + 1), "Cómo seguir la etapa " + (stage + 1) + "."));
                Host.Set(view, "helpDatas", general.Concat(Shared<StoryEventsData>().EventsData.OfType<HelpData>()).ToArray());

                // The stages' videos, to be watched again.
                var videos = new[] { Video("Aquí comienza", "etapa1.mp4"), Video("Los personajes", "personajes.mp4") };
                Host.Set(view, "videoThumbnails", new VideoThumbnail[videos.Length]);
                Host.Set(view, "videoThumbnailsData", videos.Select(video =>
                {
                    var thumbnail = ScriptableObject.CreateInstance<VideoThumbnailData>();
                    thumbnail.title = video.title;
                    thumbnail.thumbnail = Content.Sprite(video.title);
                    thumbnail.videoData = video;
                    return thumbnail;
                }).ToArray());

                // The hand that follows the pointer over the help centre.
                var cursor = Child<HelpCursor>(view, "Help Cursor");
                cursor.gameObject.AddComponent<MousePosition>().onMousePos.AddListener(cursor.MoveToPosition);
            });
        }

        private static GlobalAchievementData GlobalAchievement(string title, string text)
        {
            var achievement = ScriptableObject.CreateInstance<GlobalAchievementData>();
            achievement.name = title;
            achievement.title = title;
            achievement.text = text;
            return achievement;
        }

        private static HelpData HelpFromTheStart(int stage, string title, string text)
        {
            var help = ScriptableObject.CreateInstance<HelpData>();
            help.name = title;
            help.title = title;
            help.text = text;
            help.stage = stage;
            help.shouldAppearOnListFromStart = true;
            help.audio = Content.Clip("ayuda_etapa" + (stage + 1), 1f);
            return help;
        }

        private static MouseCursorData HandCursor()
        {
            var cursor = ScriptableObject.CreateInstance<MouseCursorData>();
            cursor.name = "Mano";
            cursor.texture = new Texture2D(32, 32) { name = "Mano" };
            cursor.hotSpot = new Vector2(8f, 0f);
            cursor.mode = CursorMode.Auto;
            return cursor;
        }

        /// <summary>The hand cursor's changer on the element's own object.</summary>
        private MouseCursorChanger HandOver(Component element) => Host.Set(element.gameObject.AddComponent<MouseCursorChanger>(), "cursor", handCursor);

        private static GameObject Hidden(Component parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            child.SetActive(false);
            return child;
        }
    }
}
