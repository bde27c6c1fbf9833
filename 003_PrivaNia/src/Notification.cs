/*
 * Drives one pooled pop-up notification. Init fills its texts and optional click sound.
 * StartNotification plays the show animation and enables the buttons half a second later. Dismiss
 * plays the hide animation and disables the buttons, then after a short delay removes itself from
 * NotificationManager and goes back to its Pool. The hidden flag is how the manager tells queued
 * notifications from shown ones.
 */
using System.Collections;

using PrivaNia.Audio;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia
{
    [RequireComponent(typeof(Animator))]
    public class Notification : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI titleText = null;
        [SerializeField] TextMeshProUGUI descriptionText = null;
        [SerializeField] Button closeButton = null;
        [SerializeField] Button audioButton = null;

        Animator animController = null;

        /// <summary>
        /// Found on a child in Awake; Init relies on it being present whenever an audio clip is
        /// passed.
        /// </summary>
        ButtonSFX buttonSfx = null;

        PoolObject poolObject = null;

        /// <summary>
        /// True until StartNotification runs and true again once DismissCR finishes, so a recycled
        /// instance reads as not yet shown when spawned again.
        /// </summary>
        bool hidden = true;

        private void Awake()
        {
            animController = GetComponent<Animator>();

            //Para que suene el sonido de cerrar
            buttonSfx = GetComponentInChildren<ButtonSFX>();
        }

        public void Init(string title, string description, AudioClip audioClip = null)
        {
            titleText.text = title;
            descriptionText.text = description;
            if (audioClip != null)
            {
                buttonSfx.SetClickAudioSFX(audioClip);
            }
        }

        public void StartNotification()
        {
            // Invoking the audio button's click handlers from code runs whatever they are wired to
            // as the notification appears.
            if (audioButton != null)
                audioButton.onClick?.Invoke();

            animController.SetTrigger("ShowTrigger");
            // No longer hidden once started, so the manager does not start it again.
            hidden = false;
            StartCoroutine(ShowCR());
        }

        IEnumerator ShowCR()
        {
            // The buttons stay disabled for this half second, so clicks are ignored while the show
            // animation starts.
            yield return new WaitForSeconds(0.5f);
            EnableButtons();
        }

        public void Dismiss()
        {
            animController.SetTrigger("DismissTrigger");
            DisableButtons();
            StartCoroutine(DismissCR());
        }

        IEnumerator DismissCR()
        {
            // The notification is only unregistered and recycled after this delay, so the dismiss
            // animation plays first.
            yield return new WaitForSeconds(0.508f);
            // Pool.Create adds PoolObject after Instantiate has already run Awake, so it is looked
            // up lazily here.
            if (!poolObject)
                poolObject = GetComponent<PoolObject>();
            hidden = true;
            NotificationManager.instance.RemoveNotification(this);
            poolObject.Recycle();
        }

        void EnableButtons()
        {
            closeButton.enabled = true;
            if (audioButton)
                audioButton.enabled = true;
        }
        void DisableButtons()
        {
            closeButton.enabled = false;
            if (audioButton)
                audioButton.enabled = false;
        }

        public bool IsHidden()
        {
            return hidden;
        }
    }
}
