using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PrivaNia.Audio
{
    /// <summary>
    /// Background music player with two looping sources, so the outgoing and incoming tracks can
    /// overlap while they crossfade.
    /// </summary>
    public class BGMusicSceneManager : MonoBehaviour
    {
        /// <summary>
        /// Last manager to finish Awake wins this slot, unless the current holder is scene
        /// persistent.
        /// </summary>
        public static BGMusicSceneManager sceneInstance = null;

        [SerializeField] private bool isScenePersistance = false;
        [SerializeField] private AudioSceneSettings bgMusicSceneSettings = null;
        [SerializeField] private AudioClipList musicList = null;

        private AudioSource currentTrack = null;
        private AudioSource nextTrack = null;

        private void Awake()
        {
            // Destroy scene instance if it has one and it's not persitance (Old instance) or this script (New Instance)
            if (sceneInstance != null && sceneInstance != this)
            {
                // Instnace is Scene Persistence, so Destort New isntance
                if (sceneInstance.isScenePersistance)
                {
                    // A scene-persistent manager already owns the music, so the copy in the newly
                    // loaded scene removes itself.
                    Destroy(gameObject);
                    // Return early so the destroyed copy does not go on to build audio sources.
                    return;
                }
                // Instance is Room Persistence, so Destroy Old isntance
                DestroyImmediate(sceneInstance.gameObject);
                // Update Instance to be the new one (Current Script)
                sceneInstance = this;
                // Fix the Persistence Settings
                if (isScenePersistance)
                {
                    DontDestroyOnLoad(gameObject);
                }
            }
            // Scene instance doesnt exist or is this one
            else
            {
                // Make this the Instance
                sceneInstance = this;
                // Check if the New instance is Scene Persistence
                if (isScenePersistance)
                {
                    DontDestroyOnLoad(gameObject);
                }
            }

            // Both sources start silent and unplayed; only CrossFade raises their volume.
            if (!currentTrack)
            {
                GameObject currentTrackGO = new GameObject("Current Track");
                currentTrack = currentTrackGO.AddComponent<AudioSource>();
                currentTrack.volume = 0f;
                currentTrack.playOnAwake = false;
                currentTrack.loop = true;
                // This throws if the settings asset is unassigned, because it is read before any
                // clip plays.
                currentTrack.outputAudioMixerGroup = bgMusicSceneSettings.AudioMixerGroup;
                currentTrackGO.transform.SetParent(transform);
            }

            if (!nextTrack)
            {
                GameObject nextTrackGO = new GameObject("Next Track");
                nextTrack = nextTrackGO.AddComponent<AudioSource>();
                nextTrack.volume = 0f;
                nextTrack.playOnAwake = false;
                nextTrack.loop = true;
                nextTrack.outputAudioMixerGroup = bgMusicSceneSettings.AudioMixerGroup;
                nextTrackGO.transform.SetParent(transform);
            }
        }

        /// <summary>
        /// A name not found in the list, including an empty one, fades the music out to silence
        /// instead of failing.
        /// </summary>
        public void PlayTrack(string trackName, bool syncMusicTime = false)
        {
            AudioClip music = musicList.Clips.Find(x => x && x.name == trackName);

            // CASE 1: Music in the list
            if (music)
            {
                // Asking for the track that is already playing, or fading in, does nothing, so the
                // song does not restart from the beginning.
                if (nextTrack.clip && nextTrack.clip.name == music.name) return;

                // A fade cut short keeps its incoming track, which becomes the current one and fades
                // out from where it is; the outgoing one stops.
                if (nextTrack.isPlaying)
                {
                    currentTrack.Stop();
                    (currentTrack, nextTrack) = (nextTrack, currentTrack);
                }

                nextTrack.clip = music;
                nextTrack.volume = 0f;

                if (syncMusicTime)
                {
                    // Time is carried over only when the two clips are the same length (within
                    // 0.001 s), as with versions of one song. Otherwise the new track starts at
                    // zero.
                    if (currentTrack.isPlaying && Mathf.Abs(currentTrack.clip.length - nextTrack.clip.length) < 0.001f)
                    {
                        nextTrack.time = currentTrack.time;
                    }
                    else
                    {
                        nextTrack.time = 0f;
                    }
                }
                else
                {
                    nextTrack.time = 0f;
                }

                nextTrack.Play();
                // Stopping the running fade first keeps two fades from writing volumes at the same
                // moment.
                StopAllCoroutines();
                StartCoroutine(CrossFade());
            }
            // CASE 2: Empty music(wants to stop music, without add another one)
            else
            {
                nextTrack.clip = null;
                StopAllCoroutines();
                StartCoroutine(CrossFade());
            }
        }

        // Stop the actual sound 
        public void StopTrack()
        {
            PlayTrack("", false);
        }

        // Transit music from current sound to next one
        private IEnumerator CrossFade()
        {
            // Progress runs from 0 to 1 over CrossFadeDuration. With a 2 s duration and a 0.5 s
            // frame, the progress is 0.25. A duration of zero or less skips the loop and swaps
            // straight away.
            float time = 0f;
            // The outgoing track fades from the volume it has, below 1 when a fade was cut short.
            float currentVolume = currentTrack.volume;

            while (time < bgMusicSceneSettings.CrossFadeDuration)
            {
                time += Time.deltaTime;

                nextTrack.volume = bgMusicSceneSettings.CrossFadeInBehaviour.Evaluate(Mathf.Lerp(0f, 1f, time / bgMusicSceneSettings.CrossFadeDuration));
                currentTrack.volume = currentVolume * bgMusicSceneSettings.CrossFadeOutBehaviour.Evaluate(Mathf.Lerp(1f, 0f, time / bgMusicSceneSettings.CrossFadeDuration));

                yield return null;
            }

            // The sources swap roles here. currentTrack picks up the incoming clip and its play
            // position at full volume, and nextTrack goes quiet ready for the next request.
            currentTrack.Stop();
            currentTrack.clip = nextTrack.clip;
            currentTrack.time = nextTrack.time;
            currentTrack.volume = 1f;

            // With no clip, as after StopTrack, currentTrack stays stopped.
            if (currentTrack.clip) currentTrack.Play();

            nextTrack.Stop();
            nextTrack.volume = 0f;
        }
    }



}
