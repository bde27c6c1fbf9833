using System.Linq;
using System.Reflection;
using PrivaNia.Communication.Model;
using PrivaNia.Communication.Requests;
using PrivaNia.Example;
using PrivaNia.Presentation;
using PrivaNia.Tests.Stories;
using PrivaNia.UI;
using UnityEngine;

namespace PrivaNia.Tests.StoryViews
{
    /// <summary>
    /// A user's offline stories, saved as the story editor saves them, and the program started at
    /// the main menu with them.
    /// </summary>
    public abstract class MainMenuTest : StoryTest
    {
        /// <summary>A user registered while the program waits at its login screen, where she is not yet logged in.</summary>
        protected string SignedUp()
        {
            StartApp();
            Person.WaitFor<LoginView>();
            return SignIn("Ana");
        }

        /// <summary>A story with Luna in its second character slot, its first stages (text, music and picture) and its fifth star.</summary>
        protected static int SaveStory(string name, int stages)
        {
            var saver = Saver;
            var story = Answer<Communication.Model.Story>((o, e) => saver.SaveStory(name, -1, o, e));
            Answer<StoryCharacter>((o, e) => saver.SaveStoryCharacter(CharacterRequest(story.id, "Luna"), story.id, o, e));
            for (int i = 0; i < stages; i++)
            {
                var phase = Answer<Phase>((o, e) => saver.SavePhase(new PhaseRequest { story_id = story.id, stage_id = Content.DatabaseId(1), music_asset_id = Content.DatabaseId(Content.Items<MusicItemData>()[0].id), order = i, text = "Etapa " + i }, o, e));
                Answer<PhaseImage>((o, e) => saver.SavePhaseImage(story.id, phase.id, Png(2, 2), $"{story.id}_{i}.png", o, e));
            }
            Done((o, e) => saver.SaveStoryObjective(story.id, Translation.GetStoryObjectiveId(4), o, e));
            return story.id;
        }

        /// <summary>Logs in from the login screen and waits for the main menu's gallery to fill.</summary>
        protected static NavigationView AtMainMenu(string nameCode)
        {
            LogIn(nameCode);
            var menu = Person.WaitFor<NavigationView>();
            Person.WaitUntil(() => Host.Get(Get<ItemViewerMenu>(menu, "galleryStoriesViewer"), "itemsData") != null);
            return menu;
        }

        /// <summary>The gallery's items on screen: the new-story item, then the stories.</summary>
        protected static StoryActivityItem[] Items(NavigationView menu)
            => Get<ItemViewerMenu>(menu, "galleryStoriesViewer").GetMenuItems().OfType<StoryActivityItem>().Where(item => item.gameObject.activeInHierarchy).ToArray();

        protected static bool Shown(NavigationView menu, NavigationScreen screen) => Get<GameObject[]>(menu, "screens")[(int)screen].activeInHierarchy;

        /// <summary>
        /// Opens a view as the navigator opens it from the stage editor (pushed on the history and
        /// loaded in its scene), and waits for it.
        /// </summary>
        protected T Open<T>(ViewKind view) where T : MonoBehaviour
        {
            typeof(PrivaNiaNavigator).GetMethod("LoadView", BindingFlags.Instance | BindingFlags.NonPublic, new[] { typeof(ViewKind) }).Invoke(App.Navigator, new object[] { view });
            return Person.WaitFor<T>();
        }

        protected static T Get<T>(object target, string field) => (T)Host.Get(target, field);
    }
}
