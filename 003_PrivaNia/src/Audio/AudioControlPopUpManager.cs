/*
 * Shows and hides one serialized AudioControlPopup through a singleton. Each enable hides the
 * popup first. Start loads the saved volumes into it and hooks hiding to its dismissal event, and
 * OnDestroy removes that hook.
 */
using PrivaNia.Common;
using UnityEngine;

namespace PrivaNia.Audio
{
    /// <summary>
    ///     Handles the Audio Control Popup Instance
    /// </summary>
    public class AudioControlPopUpManager : SingletonMonoBehaviour<AudioControlPopUpManager>
    {
        [Header("Audio Control Pop Up")]
        [SerializeField] AudioControlPopup audioControlPopup = null;

        private void OnEnable()
        {
            HideAudioControls();
        }

        private void Start()
        {
            //Loads the sound settings regarding to user preferences
            audioControlPopup.LoadData();

            // Confirming and resetting both raise OnPopUpDismissed, so either way of closing the
            // popup ends up hiding it here.
            audioControlPopup.OnPopUpDismissed += HideAudioControls;
        }

        private void OnDestroy()
        {
            audioControlPopup.OnPopUpDismissed -= HideAudioControls;
        }

        public void ShowAudioControls() => audioControlPopup.gameObject.SetActive(true);



        public void HideAudioControls() => audioControlPopup.gameObject.SetActive(false);
    }
}
