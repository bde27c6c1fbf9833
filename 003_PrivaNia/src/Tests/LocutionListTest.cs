/*
 * Builds a test list with one button per audio clip. On wake each clip gets a clone of the
 * template under the container, labelled with the clip name and set to play that clip.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using PrivaNia.Audio;
using System.Collections.Generic;
using TMPro;

namespace PrivaNia.Tests
{
    public class LocutionListTest : MonoBehaviour
    {
        [SerializeField] private RectTransform container = null;
        [SerializeField] private ButtonSFX locutionButtonTemplate = null;
        [SerializeField] private List<AudioClip> locutionsClip = new List<AudioClip>();

        private void Awake()
        {
            for(int i = 0; i < locutionsClip.Count; i++)
            {
                AudioClip clip = locutionsClip[i];
                ButtonSFX button = Instantiate(locutionButtonTemplate, container);
                // Clones are activated explicitly, so the template itself can stay inactive.
                button.gameObject.SetActive(true);

                TextMeshProUGUI label = button.GetComponentInChildren<TextMeshProUGUI>();
                label.text = clip.name;
                button.SetClickAudioSFX(clip);
            }
        }
    }
}
