/*
 * Plays one serialized clip on request, routed by the base category. When auto start is on, it
 * also plays the clip after a delay in seconds each time the component is enabled.
 */
using System.Collections;
using UnityEngine;

namespace PrivaNia.Audio
{
    public class SimpleSFXRequest : BaseSFXTrigger
    {
        [SerializeField] private bool autoStarPlay = false;
        [SerializeField] private float autoStartDelay = 3f;
        [SerializeField] private AudioClip audioClip = null;

        private void OnEnable()
        {
            if (autoStarPlay)
            {
                // This runs on every enable, so each re-enable schedules another play;
                // deactivating the object stops a play that is still waiting.
                StartCoroutine(AutoStartProcess(autoStartDelay));
            }
        }

        public void PlaySfxRequest()
        {
            switch (playSfxType)
            {
                case PlaySfxType.UI:
                    PlaySFXUI(audioClip);
                    break;
                case PlaySfxType.INGAME:
                    PlaySFXInGame(audioClip);
                    break;
                case PlaySfxType.LOCUTIONS:
                    PlaySFXLocutions(audioClip);
                    break;
            }
        }

        private IEnumerator AutoStartProcess(float delay)
        {
            yield return new WaitForSeconds(delay);
            PlaySfxRequest();
        }
    }
}
