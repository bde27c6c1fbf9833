using PrivaNia.Presentation;
using UnityEngine;

namespace PrivaNia.Example
{
    /// <summary>
    /// What the scenes of the story's end (stage summary, story summary, story changes, story end
    /// and publishing) hold besides their views' blank objects: the story changes' header of each
    /// of the three stages.
    /// </summary>
    public sealed partial class App
    {
        partial void SetUpStoryEndScenes()
        {
            SetUp<StoryChangesView>(view => Host.Set(view, "headerSprites", new GameObject[3]));
        }
    }
}
