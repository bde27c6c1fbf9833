using System.Linq;
using PrivaNia.Presentation;
using PrivaNia.UI;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.Example
{
    /// <summary>
    /// What the scenes of the story's end (stage summary, story summary, story changes, story end
    /// and publishing) hold besides their views' blank objects: the story summary's button of each
    /// stage's details, with the hand over it while it opens (in the story summary, the story end
    /// and the main menu's story details), and the story changes' header of each of the three stages.
    /// </summary>
    public sealed partial class App
    {
        partial void SetUpStoryEndScenes()
        {
            SetUp<StorySummaryView>(StageDetails);
            SetUp<NavigationView>(StageDetails);
            SetUp<StoryEndView>(StageDetails);
            SetUp<StoryChangesView>(view => Host.Set(view, "headerSprites", new GameObject[3]));
        }

        /// <summary>The story summary of the view: each stage's button with the hand on its own object.</summary>
        private void StageDetails(MonoBehaviour view)
        {
            var popups = Child<StorySummaryPopupsController>(view, "Stage Details");
            var buttons = Enumerable.Range(0, 3).Select(stage => Child<Button>(popups, "Stage " + (stage + 1))).ToArray();
            Host.Set(popups, "stageDetailsButtons", buttons);
            Host.Set(popups, "mouseCursorChanger", buttons.Select(HandOver).ToArray());
            Host.Set(view, "storySummaryPopupsController", popups);
        }
    }
}
