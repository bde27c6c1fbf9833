/*
 * Asks the scene's music manager to play the serialized track name, optionally continuing from the
 * current playback position when the two tracks are the same length.
 */
using UnityEngine;

namespace PrivaNia.Audio
{
    public class BGMusicSceneTrigger : MonoBehaviour
    {
        [SerializeField] private string musicName = "";
        [SerializeField] private bool syncMusicTime = false;

        public void PlayMusicRequest()
        {
            BGMusicSceneManager.sceneInstance.PlayTrack(musicName, syncMusicTime);
        }
    }
}
