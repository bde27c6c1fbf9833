/*
 * Plays one of four sample videos through a VideoPlayerController, choosing the handheld or the
 * in-player route from the state of a fullscreen toggle at the moment of each call.
 */
using PrivaNia.UI;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.Tests
{
    public class AndroidVideoPlaybackTest : MonoBehaviour
    {
        #region Variables

        [SerializeField]
        private VideoPlayerController videoPlayerController = null;
        
        [SerializeField]
        private Toggle fullscreenToggle = null;

        /// <summary>
        /// Composite format string: slot 0 takes the folder name and slot 1 the file name, as
        /// filled in by each Play method below.
        /// </summary>
        private const string BaseVideosUrl = "https://assets-dev.storyapp.example/common/videos/{0}/{1}";

        #endregion

        #region Methods

        private void PlayVideo(string videoUrl)
        {
            // With the toggle on, the video starts through StartVideoInHandheld; with it off, it
            // plays through StartVideoInPlayer.
            if (fullscreenToggle.isOn)
                videoPlayerController.StartVideoInHandheld(videoUrl);
            else
                videoPlayerController.StartVideoInPlayer(videoUrl);
        }
        
        public void PlayA1Video()
        {
            string url = string.Format(BaseVideosUrl, "EXPORT_PLATAFORMA_A_1", "HISTORIAS_PARA_ARMAR_ASISTENCIAS_T01C01_PLATAFORMA_A1.mp4");
            PlayVideo(url);
        }
        
        public void PlayA2Video()
        {
            string url = string.Format(BaseVideosUrl, "EXPORT_PLATAFORMA_A_2", "HISTORIAS_PARA_ARMAR_ASISTENCIAS_T01C01_PLATAFORMA_A2.mp4");
            PlayVideo(url);
        }
        
        public void PlayB1Video()
        {
            // The B clips point at .webm files, while the A clips point at .mp4 files.
            string url = string.Format(BaseVideosUrl, "EXPORT_PLATAFORMA_B_1", "HISTORIAS_PARA_ARMAR_ASISTENCIAS_T01C01_PLATAFORMA_B1.webm");
            PlayVideo(url);
        }
        
        public void PlayB2Video()
        {
            string url = string.Format(BaseVideosUrl, "EXPORT_PLATAFORMA_B_2", "HISTORIAS_PARA_ARMAR_ASISTENCIAS_T01C01_PLATAFORMA_B2.webm");
            PlayVideo(url);
        }
        
       
        #endregion
    }
}
