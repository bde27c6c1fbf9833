/*
 * Fills a help message entry with a title and a description, and hands the audio clip to its
 * ButtonSFX component through SetClickAudioSFX.
 */
using PrivaNia.Audio;
using TMPro;
using UnityEngine;

namespace PrivaNia.UI
{
    public class HelpMessageContainer : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI titleText = null;

        [SerializeField]
        private TextMeshProUGUI descriptionText = null;

        [SerializeField]
        private ButtonSFX buttonSfx = null;

        public void SetData(string title, string description, AudioClip audioClip)
        {
            titleText.text = title;
            descriptionText.text = description;
            buttonSfx.SetClickAudioSFX(audioClip);
        }
    }
}
