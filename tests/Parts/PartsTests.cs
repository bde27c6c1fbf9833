/*
 * Checks two interface parts inside the app's scenes: the cursor changers on the story summary's
 * stage buttons, and the stage tabs of the story popup in an immersive stage. Both tests start
 * from saved stages and reach the parts through fields read by name.
 */
using System.Linq;
using Fentetor.MouseCursor;
using PrivaNia.Example;
using PrivaNia.Presentation;
using PrivaNia.Tests.StoryEndViews;
using PrivaNia.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace PrivaNia.Tests.Parts
{
    /// <summary>The hover cursor and the tabbed view where the program's scenes hold them.</summary>
    public class PartsTests : StoryEndTest
    {
        [Fact]
        public void HoveringAnOpenStageButtonOfTheStorySummaryShowsTheHandUntilThePointerLeaves()
        {
            SaveStages(1);
            // A software cursor is set first, so the null check after opening shows that the
            // summary cleared it.
            Cursor.SetCursor(new Texture2D(1, 1), Vector2.one, CursorMode.ForceSoftware);
            var summary = Open<StorySummaryView>(ViewKind.StorySummary, "FirstImmersiveStage");
            Assert.Null(Cursor.CurrentTexture);
            var changers = Get<Button[]>(Get<StorySummaryPopupsController>(summary, "storySummaryPopupsController"), "stageDetailsButtons")
                .Select(button => button.GetComponent<MouseCursorChanger>()).ToArray();
            // With one stage saved, only the first stage button's changer is enabled.
            Assert.Equal(new[] { true, false, false }, changers.Select(changer => changer.enabled));

            var hand = Get<MouseCursorData>(changers[0], "cursor");
            changers[0].OnPointerEnter(new PointerEventData(EventSystem.current));
            Assert.NotNull(Cursor.CurrentTexture);
            // Entering applies the changer's hand texture, hotspot and mode. Leaving clears the
            // texture and hotspot but keeps the mode.
            Assert.Equal((hand.texture, hand.hotSpot, hand.mode), (Cursor.CurrentTexture, Cursor.CurrentHotspot, Cursor.CurrentMode));

            changers[0].OnPointerExit(new PointerEventData(EventSystem.current));
            Assert.Equal((null, Vector2.zero, hand.mode), (Cursor.CurrentTexture, Cursor.CurrentHotspot, Cursor.CurrentMode));
        }

        [Fact]
        public void OnTheSecondStageTheStoryPopupsTabsShowAnEarlierStagesTextAndBringTheCurrentOneBack()
        {
            SaveStages(1);
            // The second stage goes on with the first one's scenario and music, as the story's changes leave it.
            (Scenarios.scenariosPerStage[1], Music.musicPerStage[1]) = (Scenarios.scenariosPerStage[0], Music.musicPerStage[0]);
            var stage = Open<ImmersiveStageView>(ViewKind.ImmersiveStage, "SecondImmersiveStage");
            Person.Toggle(stage, "rightButton");
            Host.Frame();
            var story = Get<MyStoryPopupView>(stage, "myStoryPopupView");
            var tabs = Get<Toggle[]>(story, "stageTabToggles");
            // Joins the texts of the story fields active in the hierarchy, which is what the popup
            // currently displays.
            string Shown() => string.Join(" | ", Get<TMP_InputField[]>(story, "storyInputFields").Where(field => field.gameObject.activeInHierarchy).Select(field => field.text));
            Assert.Equal("Etapa 1", Shown());

            // The first tab shows the first stage's text, and the second tab brings back the
            // current stage's.
            tabs[0].OnPointerClick(new PointerEventData(EventSystem.current));
            Assert.Equal("Había una vez un bosque", Shown());
            tabs[1].OnPointerClick(new PointerEventData(EventSystem.current));
            Assert.Equal("Etapa 1", Shown());
        }
    }
}
