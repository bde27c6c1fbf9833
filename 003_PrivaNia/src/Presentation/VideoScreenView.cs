/*
 * Runs a video screen filled from a VideoData asset. ApplyData sets the header, title, description
 * and button. It can lock the button until the player reports playback complete. It subscribes to
 * playback errors, stops background music and prepares the video from a platform-specific path. A
 * playback error is raised again through OnErrorThrown with the configured ErrorData. Pressing the
 * button first resumes the configured music track, then runs the data's action. OnDestruction
 * undoes the subscriptions and listeners.
 */
using System;
using TMPro;
using PrivaNia.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using PrivaNia.Audio;

namespace PrivaNia.Presentation
{
    public class VideoScreenView : GenericView, IThrowErrorView
    {
        [Header("Video Data")]
        [SerializeField] private VideoData videoData = null;

        [Header("Video References")]
        [SerializeField] private Image headerImage = null;				// Header's sprite
        [SerializeField] private TMP_Text titleField = null;			// Video title
        [SerializeField] private TMP_Text descriptionField = null;	// Video description
        [SerializeField] private VideoPlayerController videoPlayerController = null;	// Video to be played
        [SerializeField] private TMP_Text actionButtonText = null;
        [SerializeField] private Button actionButton = null;			// Ambigous button whose behaviour depends on the cotext

        [Header("Error Data")]
        [SerializeField] private ErrorData videoPlaybackError = null;	// Data that can be injected in the error screen when an error is thrown

        [Header("Return Music To")]
        [SerializeField] private string bgMusicToPlay = null;           // Return musto to this track when exiting video view

        #region Events
        public event Action<ErrorData, string[]> OnErrorThrown;
        #endregion

        #region View flow
        protected override void ApplyData()
        {
            // Updating data
            SetHeaderImage(videoData.headerSprite);
            SetTitle(videoData.title);
            SetDescription(videoData.description);
            SetActionButtonText(videoData.buttonText);
            // With no action in the data, the button keeps whatever listeners it already has,
            // possibly none.
            if (videoData.buttonAction != null)
                SetActionButtonBehaviour(videoData.buttonAction);

            // Blocking screen until video end code
            if (videoData.blockScreenUntilFinished)
            {
                DisableActionButton();
                // EnableActionButton unsubscribes itself when it runs, so completion unlocks the
                // button only once per ApplyData.
                videoPlayerController.OnCompletePlayback += EnableActionButton;
            }
            else
            {
                EnableActionButton();
            }

            // Handling playback error
            videoPlayerController.OnPlaybackError += OnPlaybackError;

            // Stop any bg music
            BGMusicSceneManager.sceneInstance.StopTrack();

            // Prepare video before playing
            SetUpVideo();
        }

        protected override void OnDestruction()
        {
            // Mirrors the subscription made in ApplyData. Removing a handler that was already
            // removed does nothing for C# events.
            if (videoData.blockScreenUntilFinished)
                videoPlayerController.OnCompletePlayback -= EnableActionButton;

            videoPlayerController.OnPlaybackError -= OnPlaybackError;
            actionButton.onClick.RemoveAllListeners();
        }
        #endregion
        private void SetUpVideo()
        {
            string videoUrl = videoData.GetVideoUrlForCurrentPlatform();
            // In builds the root is the streaming assets path; in the editor it is a
            // StreamingAssetsDynamic folder under the data path. "/Standalone/" and the URL
            // follow, so clip.mp4 gives root/Standalone/clip.mp4.
            string videoAssetPath = !Application.isEditor ? Application.streamingAssetsPath : Application.dataPath + "/StreamingAssetsDynamic";
            videoPlayerController.SetUpVideo(videoAssetPath + "/Standalone/" + videoUrl);
        }

        #region View methods	
        public void SetHeaderImage(Sprite sprite)
        {
            headerImage.sprite = sprite;
        }

        public void SetTitle(string text)
        {
            titleField.SetText(text);
        }

        public void SetDescription(string text)
        {
            descriptionField.SetText(text);
        }

        public void SetActionButtonText(string text)
        {
            actionButtonText.SetText(text);
        }

        public void SetActionButtonBehaviour(UnityAction action)
        {
            actionButton.onClick.RemoveAllListeners();
            // UnityEvent calls listeners in the order they were added, so the music track is
            // requested before the data's action runs.
            actionButton.onClick.AddListener(() => BGMusicSceneManager.sceneInstance.PlayTrack(bgMusicToPlay, false));
            actionButton.onClick.AddListener(action);
        }

        private void EnableActionButton()
        {
            actionButton.interactable = true;

            if (videoData.blockScreenUntilFinished) // Preventing subscription duplication
                videoPlayerController.OnCompletePlayback -= EnableActionButton;
        }

        private void DisableActionButton()
        {
            actionButton.interactable = false;
        }

        private void OnPlaybackError()
        {
            // The second argument is null, so no extra strings accompany this error.
            OnErrorThrown?.Invoke(videoPlaybackError, null);
        }
        #endregion
    }
}
