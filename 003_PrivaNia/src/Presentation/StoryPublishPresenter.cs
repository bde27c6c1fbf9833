/*
 * Drives the final publish screen of story creation. It first fills the view with stage previews
 * and a "name, por author" description. Sharing, and the website option, opens the sharing URL if
 * one is configured and finalizes with Continued. Viewing the story finalizes with a copy of the
 * edition marked complete, while downloading characters finalizes with the original edition. The
 * other download options call the content exporter for the story id and close the popup without
 * leaving the screen. Each finalizing path sets StoryEditionOutput first, to null when no further
 * editing data is passed on.
 */
using System.IO;
using PrivaNia.Communication;
using PrivaNia.Communication.Model;
using PrivaNia.Common;
using PrivaNia.DataHandling;
using UnityEngine;

namespace PrivaNia.Presentation
{
    /// <summary>
    /// Presenter that manages the story publishing step of story creation.
    /// </summary>
    public class StoryPublishPresenter : Presenter<StoryPublishView>
    {
        /// <summary>
        /// Null after exiting or sharing, a new completed edition after viewing, and the very input
        /// instance after choosing character downloads.
        /// </summary>
        public StoryEdition StoryEditionOutput { get; private set; }

        private IContentExporter contentExporter;
        private IUrlOpener urlOpener;

        private readonly StoryEdition storyEdition;

        public StoryPublishPresenter(StoryPublishView view, User user, StoryEdition storyEdition,
            StoryNameEdition storyNameEdition, StageScenarios stageScenarios) : base(view)
        {
            contentExporter = ContentExporterCreator.GetContentExporter();
            urlOpener = UrlOpenerCreator.Create();
            this.storyEdition = storyEdition;

            // Either input may be null, in which case the previews or the description are not set
            // at all.
            if (stageScenarios != null)
                view.SetStagesPreviews(stageScenarios.stageScreenshotsPerStage);

            if (storyNameEdition != null && user != null)
            {
                // For example, a story named "Luna" by a user whose nameCode is "A7" gives the
                // description "Luna, por A7".
                string storyStudentText = $"{storyNameEdition.storyName}, por {user.nameCode}";
                view.SetStoryDescription(storyStudentText);
            }

            SetInitialScreen();
        }

        protected override void AddViewListeners()
        {
            view.OnShareStorySelected += OnSelectShareStory;
            // The website option reuses the share handler, so it also opens the sharing URL and
            // finalizes with Continued.
            view.OnGoToWebsiteSelected += OnSelectShareStory;
            view.OnViewStorySelected += OnSelectViewStory;
            view.OnExited += OnExit;

            view.OnDownloadContentSelected += OnSelectDownloadContent;
            view.OnDownloadElementsSelected += OnSelectDownloadElements;
            view.OnDownloadCharactersSelected += OnSelectDownloadCharacters;
            view.OnDownloadCharactersSheetsSelected += OnSelectDownloadCharactersSheets;
            view.OnDownloadStorySelected += OnSelectDownloadStory;
        }

        protected override void RemoveViewListeners()
        {
            view.OnShareStorySelected -= OnSelectShareStory;
            view.OnGoToWebsiteSelected -= OnSelectShareStory;
            view.OnViewStorySelected -= OnSelectViewStory;
            view.OnExited -= OnExit;

            view.OnDownloadContentSelected -= OnSelectDownloadContent;
            view.OnDownloadElementsSelected -= OnSelectDownloadElements;
            view.OnDownloadCharactersSelected -= OnSelectDownloadCharacters;
            view.OnDownloadCharactersSheetsSelected -= OnSelectDownloadCharactersSheets;
            view.OnDownloadStorySelected -= OnSelectDownloadStory;
        }

        protected override void SetInitialScreen()
        {
            view.ShowScreen(StoryPublishScreen.StoryPublish);
        }

        private void OnExit()
        {
            StoryEditionOutput = null;
            view.Finalize(StoryPublishEndMessage.Exited);
        }

        private void OnSelectShareStory()
        {
            string sharingUrl = SingletonMonoBehaviour<UrlsManager>.Instance.GetUrl(UrlType.Sharing);
            // With no sharing URL available, the step still finalizes, just without opening a
            // page.
            if (sharingUrl != null)
                urlOpener.OpenUrl(sharingUrl);

            StoryEditionOutput = null;
            view.Finalize(StoryPublishEndMessage.Continued);
        }

        private void OnSelectViewStory()
        {
            // Restarts viewing at stage 0 and marks the story complete and not new; the stage id
            // collections are the same references as in the input edition, not copies.
            StoryEditionOutput = new StoryEdition()
            {
                storyId = storyEdition.storyId,
                stageBeingEditedIndex = 0,
                lastCompletedStageIndex = storyEdition.lastCompletedStageIndex,
                linkedActivityId = storyEdition.linkedActivityId,

                isNewStory = false,
                isComplete = true,
                stagesIds = storyEdition.stagesIds,
                stageImagesIds = storyEdition.stageImagesIds
            };

            view.Finalize(StoryPublishEndMessage.SelectedViewStory);
        }

        private void OnSelectDownloadContent()
        {
            view.ShowDownloadPopup();
        }

        private void OnSelectDownloadElements()
        {
            // The export is requested and the popup hidden straight away; no result or error from
            // the exporter is handled here.
            contentExporter.ExportStoryContent(storyEdition.storyId);
            view.HideDownloadPopup();
        }

        private void OnSelectDownloadCharacters()
        {
            // Passes on the input edition object itself rather than a copy, keeping its current
            // stage indexes and completion flags.
            StoryEditionOutput = storyEdition;
            view.Finalize(StoryPublishEndMessage.SelectedDownloadCharacters);
        }

        private void OnSelectDownloadCharactersSheets()
        {
            contentExporter.ExportCharacterSheets(storyEdition.storyId);
            view.HideDownloadPopup();
        }

        private void OnSelectDownloadStory()
        {
            contentExporter.ExportStoryText(storyEdition.storyId);
            view.HideDownloadPopup();
        }
    }
}
