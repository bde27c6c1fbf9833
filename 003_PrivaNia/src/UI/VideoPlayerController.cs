using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace PrivaNia.UI
{
    /// <summary>
    /// Plays a video file in the screen's video player, started by its play button or at once,
    /// and tells when the video has played to its end or could not be played.
    /// </summary>
    public class VideoPlayerController : MonoBehaviour
    {
        [SerializeField] private VideoPlayer videoPlayer = null;
        /// <summary>
        /// Shown while a prepared video waits to be started.
        /// </summary>
        [SerializeField] private Button playButton = null;

        private Action onPrepared;
        private bool playWhenPrepared;

        public event Action OnCompletePlayback;
        public event Action OnPlaybackError;

        private void Awake()
        {
            videoPlayer.prepareCompleted += OnPrepareCompleted;
            videoPlayer.loopPointReached += OnLoopPointReached;
            videoPlayer.errorReceived += OnErrorReceived;
            playButton.onClick.AddListener(Play);
            playButton.gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            videoPlayer.prepareCompleted -= OnPrepareCompleted;
            videoPlayer.loopPointReached -= OnLoopPointReached;
            videoPlayer.errorReceived -= OnErrorReceived;
            playButton.onClick.RemoveListener(Play);
        }

        /// <summary>
        /// Prepares the video at the url; once it is ready, onPrepared runs and the video either
        /// starts or waits for the play button.
        /// </summary>
        public void SetUpVideo(string url, Action onPrepared = null, bool playWhenPrepared = false)
        {
            this.onPrepared = onPrepared;
            this.playWhenPrepared = playWhenPrepared;

            videoPlayer.Stop();
            playButton.gameObject.SetActive(false);
            videoPlayer.url = url;
            videoPlayer.Prepare();
        }

        /// <summary>
        /// Plays the video in the screen's own player.
        /// </summary>
        public void StartVideoInPlayer(string url)
        {
            SetUpVideo(url, null, true);
        }

        /// <summary>
        /// Hands the video to the device's own player.
        /// </summary>
        public void StartVideoInHandheld(string url)
        {
            Application.OpenURL(url);
        }

        private void Play()
        {
            playButton.gameObject.SetActive(false);
            videoPlayer.Play();
        }

        private void OnPrepareCompleted(VideoPlayer source)
        {
            onPrepared?.Invoke();

            if (playWhenPrepared) Play();
            else playButton.gameObject.SetActive(true);
        }

        private void OnLoopPointReached(VideoPlayer source)
        {
            OnCompletePlayback?.Invoke();
        }

        private void OnErrorReceived(VideoPlayer source, string message)
        {
            Debug.LogError($"The video could not be played: {message}");
            OnPlaybackError?.Invoke();
        }
    }
}
