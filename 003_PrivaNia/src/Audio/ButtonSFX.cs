/*
 * Plays a click clip through the base routing when the required button is clicked. It hooks the
 * click event on wake and unhooks it on destroy.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

namespace PrivaNia.Audio
{
    [RequireComponent(typeof(Button))]
    public class ButtonSFX : BaseSFXTrigger
    {
        [SerializeField] private AudioClip clickSFX = null;

        private Button button = null;

        private void Awake()
        {
            button = GetComponent<Button>();
            button.onClick.AddListener(OnPointerClick);
        }

        private void OnDestroy()
        {
            button.onClick.RemoveListener(OnPointerClick);
        }

        /// <summary>
        /// Returns early when the button is not interactable or no clip is assigned, so nothing
        /// reaches the effect player.
        /// </summary>
        public void OnPointerClick()
        {
            if (!button.interactable) return;
            if (!clickSFX) return;

            PlaySFX(clickSFX);
        }

        public void SetClickAudioSFX(AudioClip value)
        {
            clickSFX = value;
        }
    }
}
