using UnityEngine;
using UnityEngine.Events;

namespace PrivaNia.Presentation
{
    /// <summary>
    /// Settings read by VideoScreenView when it applies its data.
    /// </summary>
    [CreateAssetMenuAttribute(fileName = "Video Data", menuName = "ScriptableObjects/Inputs-Outputs/Generic/Video Data")]
    public class VideoData : ScriptableObject
    {
        public Sprite headerSprite;					// Sprite to be shown on top right
        public string title;							// Title to be shown as the view description
        [TextArea(3, 5)]
        public string description;					// Text to be shown as the view description
        public string buttonText;			// Button main text
        /// <summary>
        /// Not serialized by Unity, so it is set from code; a null action leaves the button without
        /// listeners.
        /// </summary>
        public UnityAction buttonAction;				// Action to perform when tapping in the main button
        public string defaultVideoUrl;			// ErrorVideo to be played
        public PlatformUrlDictionary platformOverrideUrls;
        public bool blockScreenUntilFinished;// Show message to wait until the video playback is over

        /// <summary>
        /// buttonAction is not copied, so this asset keeps its own action. The override dictionary
        /// is shared by reference.
        /// </summary>
        public void CopyDataFrom(VideoData data)
        {
            headerSprite = data.headerSprite;
            title = data.title;
            description = data.description;
            buttonText = data.buttonText;
            defaultVideoUrl = data.defaultVideoUrl;
            platformOverrideUrls = data.platformOverrideUrls;
            blockScreenUntilFinished = data.blockScreenUntilFinished;
        }

        /// <summary>
        /// A platform entry in platformOverrideUrls wins; otherwise defaultVideoUrl is used. The
        /// result is a path under the Standalone folder.
        /// </summary>
        public string GetVideoUrlForCurrentPlatform()
        {
            return platformOverrideUrls.ContainsKey(Application.platform) ? platformOverrideUrls[Application.platform] : defaultVideoUrl;
        }
    }
}
