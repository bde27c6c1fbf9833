using System.Collections;
using UnityEngine;

namespace PrivaNia.Audio
{
    /// <summary>
    /// Plays one clip on demand, or after a delay each time the object is enabled.
    /// </summary>
    public class SimpleSFXRequest : BaseSFXTrigger
    {
        [SerializeField] private bool autoStarPlay = false;
        [SerializeField] private float autoStartDelay = 3f;
        [SerializeField] private AudioClip audioClip = null;

        private void OnEnable()
        {
            if (autoStarPlay)
            {
                // The delay restarts on every enable. Disabling the object stops the pending
                // coroutine.
                StartCoroutine(AutoStartProcess(autoStartDelay));
            }
        }

        public void PlaySfxRequest()
        {
            // LOCUTIONS has no case here, so that setting makes this request play nothing.
            switch (playSfxType)
            {
                case PlaySfxType.UI:
                    PlaySFXUI(audioClip);
                    break;
                case PlaySfxType.INGAME:
                    PlaySFXInGame(audioClip);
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
