/*
 * Base class for components that play a clip. The serialized category chooses which of the effect
 * player's three routes a clip takes: an overlapping interface one-shot, the single in-game
 * source, or the spoken queue.
 */
using UnityEngine;

namespace PrivaNia.Audio
{
    public class BaseSFXTrigger : MonoBehaviour
    {
        protected enum PlaySfxType { UI, INGAME, LOCUTIONS }

        [SerializeField] protected PlaySfxType playSfxType = PlaySfxType.UI;

        /// <summary>
        /// Virtual so that subclasses can route clips differently; a value outside the three cases
        /// plays nothing.
        /// </summary>
        protected virtual void PlaySFX(AudioClip audioClip)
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
                default:
                    break;
            }
        }

        protected void PlaySFXUI(AudioClip audioClip)
        {
            AudioSourceSFX.Instance.PlaySFXUI(audioClip);
        }

        protected void PlaySFXInGame(AudioClip audioClip)
        {
            AudioSourceSFX.Instance.PlaySFXInGame(audioClip);
        }

        protected void PlaySFXLocutions(AudioClip audioClip)
        {
            AudioSourceSFX.Instance.PlaySFXLocutionQueue(audioClip);
        }
    }
}
