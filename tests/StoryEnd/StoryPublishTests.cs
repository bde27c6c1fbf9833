/*
 * Opens the publish view on a finished story and checks the author line, the three exports into a
 * chosen folder, the export tool for characters, and the view, share and exit buttons.
 */
using System;
using System.IO;
using System.Linq;
using PrivaNia.Example;
using PrivaNia.Presentation;
using SFB;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace PrivaNia.Tests.StoryEndViews
{
    public class StoryPublishTests : StoryEndTest
    {
        [Fact]
        public void PublishingShowsTheStoryByItsAuthorExportsItsContentTextAndSheetsAndSharesIt()
        {
            SaveStages(3);
            string folder = Path.Combine(Folder, "Exportado");
            // The save path points the file browser at a folder inside the test's own, ending in a
            // separator.
            StandaloneFileBrowser.SavePath = folder + Path.DirectorySeparatorChar;
            var publish = Open<StoryPublishView>(ViewKind.StoryPublish, "ThirdImmersiveStage");
            Assert.Equal(Scenarios.stageScreenshotsPerStage, Get<Image[]>(publish, "stagePreviews").Select(preview => preview.sprite));
            Assert.Equal("El bosque, por " + App.Shared<UserData>().data.nameCode, Get<TMP_Text>(publish, "storyDescriptionText").text);

            var popUp = Get<GameObject>(publish, "downloadPopup");
            // Each download needs the popup opened again, since choosing one of its buttons closes
            // it.
            foreach (var button in new[] { "downloadElementsButton", "downloadStoryButton", "downloadCharactersSheetsButton" })
            {
                Person.Click(publish, "downloadContentButton");
                Assert.True(popUp.activeSelf);
                Person.Click(publish, button);
                Assert.False(popUp.activeSelf);
            }
            // Each export is named after the story and its part, and is found by the path opened
            // afterwards.
            var exported = new[] { "Elementos de la historia", "Historia", "Fichas de personajes" }.Select(part => Path.Combine(folder, "El bosque - " + part));
            // The exports finish over later frames, so the run goes on until every path has been
            // opened.
            Assert.True(Host.RunUntil(() => exported.All(Application.OpenedUrls.Contains)));

            Person.Click(publish, "downloadContentButton");
            Person.Click(publish, "downloadCharactersButton");
            Assert.Equal(ViewKind.ExportTool, History.First());
            var messages = Heard(publish);
            Person.Click(publish, "viewStoryButton");
            // Viewing the story sets the edition to read it from stage 0 as a complete, existing
            // story.
            Assert.Equal((Story.id, 0, true, false), (Edition.storyId, Edition.stageBeingEditedIndex, Edition.isComplete, Edition.isNewStory));
            Person.Click(publish, "continueButton");
            // Continuing opens the sharing address.
            Assert.Equal("http://127.0.0.1:1/compartir", Application.OpenedUrls.Last());
            Person.Click(publish, "exitButton");
            Assert.Equal(new Enum[] { StoryPublishEndMessage.SelectedViewStory, StoryPublishEndMessage.Continued, StoryPublishEndMessage.Exited }, messages);
        }
    }
}
