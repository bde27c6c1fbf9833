using System.Collections;
using UnityEngine;

namespace PrivaNia.Audio
{
    /// <summary>
    ///     Responsible for handling the playback of ambient sounds in the scene
    /// </summary>
    public class AmbientSoundSceneManager : MonoBehaviour
    {
        /// <summary>
        ///     Static instance of this class
        /// </summary>
        public static AmbientSoundSceneManager sceneInstance;

        /// <summary>
        ///     Tells us whether we should destroy the AmbientSoundSceneManager instance or not when going from a scene with ambient sound to a scene without it.
        /// </summary>
        [SerializeField]
        private bool isScenePersistance = false;

        /// <summary>
        ///     Settings for the ambient sound for this scene
        /// </summary>
        [SerializeField]
        private AudioSceneSettings ambientSoundSceneSettings = null;

        /// <summary>
        ///     Audio source for the ambient sound that is currently playing
        /// </summary>
        private AudioSource currentAmbient = null;

        /// <summary>
        ///     Audio source for the next ambient sound to be played
        /// </summary>
        private AudioSource nextAmbient = null;

        /// <summary>
        /// Only one manager may exist. A persistent one wins over newcomers; a non-persistent one
        /// is replaced by the newcomer.
        /// </summary>
        private void Awake()
        {
            // Checks if other instances of the AmbientSoundSceneManager  already exist and handles its destruction
            if (sceneInstance != null && sceneInstance != this)
            {
                // In the case there was already a persistant AmbientSoundSceneManager we will destroy this one, since there can only be one per scene.
                if (sceneInstance.isScenePersistance)
                {
                    Destroy(gameObject);
                    return;
                }

                // In the case there wasn't a persistant AmbientSoundSceneManager we will destroy the currently existing old scene one,
                // since it comes from a scene without ambient sound.
                DestroyImmediate(sceneInstance.gameObject);
                sceneInstance = this;

                if (isScenePersistance)
                {
                    DontDestroyOnLoad(gameObject);
                }
            }
            else
            {
                sceneInstance = this;
                if (isScenePersistance)
                {
                    DontDestroyOnLoad(gameObject);
                }
            }

            // Checks if current ambient audio source already exists and will create one if that's not the case.
            if (!currentAmbient)
            {
                var newGameObject = new GameObject("Current Ambient");
                currentAmbient = newGameObject.AddComponent<AudioSource>();
                // Both sources start silent and looping; CrossFade sets their volumes.
                currentAmbient.volume = 0;
                currentAmbient.playOnAwake = false;
                currentAmbient.loop = true;
                currentAmbient.outputAudioMixerGroup = ambientSoundSceneSettings.AudioMixerGroup;
                newGameObject.transform.SetParent(transform);
            }

            // Checks if next ambient audio source already exists and will create one if that's not the case.
            if (!nextAmbient)
            {
                var newGameObject = new GameObject("Next Ambient");
                nextAmbient = newGameObject.AddComponent<AudioSource>();
                nextAmbient.volume = 0;
                nextAmbient.playOnAwake = false;
                nextAmbient.loop = true;
                nextAmbient.outputAudioMixerGroup = ambientSoundSceneSettings.AudioMixerGroup;
                newGameObject.transform.SetParent(transform);
            }
        }

        private void Start()
        {
            sceneInstance = this;
        }

        /// <summary>
        ///     Plays the given ambient sound without any fading.
        /// </summary>
        ///
        /// <param name="clip">
        ///     Ambient sound to play.
        /// </param>
        public void PlayAmbientSound(AudioClip clip)
        {
            // Stops any cross fade that is running, so it cannot overwrite the volumes set below.
            StopAllCoroutines();

            if ( currentAmbient.isPlaying )
                currentAmbient.Stop();
            if ( nextAmbient.isPlaying )
                nextAmbient.Stop();

            currentAmbient.clip = clip;
            currentAmbient.volume = clip != null ? 1 : 0;

            nextAmbient.clip = null;
            nextAmbient.volume = 0;

            if (clip != null)
                currentAmbient.Play();
        }

        /// <summary>
        ///     Plays the given ambient sound with a smooth fade in and fade out between the currently playing ambient sound and the new given one.
        /// </summary>
        ///
        /// <param name="clip">
        ///     New ambient sound to fade in.
        /// </param>
        public void PlayAmbientSoundWithCrossFade(AudioClip clip)
        {
            if (clip)
            {
                // Asking for the clip that is already playing does nothing. Clips are compared by
                // name, so two clips with the same name also count as the same.
                if (currentAmbient.isPlaying && currentAmbient.clip.name == clip.name)
                    return;
                nextAmbient.clip = clip;
                nextAmbient.volume = 0;
                nextAmbient.Play();
                StopAllCoroutines();
                StartCoroutine(CrossFade());
            }
            else
            {
                // A null target makes the cross fade fade out to silence, and afterwards
                // currentAmbient ends up with no clip and is not played.
                nextAmbient.clip = null;
                StopAllCoroutines();
                StartCoroutine(CrossFade());
            }
        }

        /// <summary>
        ///     Stops the current ambient sound that is currently playing
        /// </summary>
        /// <param name="fadeOut">
        ///     Whether to fade out the current sound or not.
        /// </param>
        public void StopAmbientSound(bool fadeOut = true)
        {
            if(fadeOut)
                PlayAmbientSoundWithCrossFade(null);
            else
                PlayAmbientSound(null);
        }

        /// <summary>
        ///     Gets the reference to the ambient sound that is currently playing.
        /// </summary>
        ///
        /// <returns>
        ///     Ambient sound as an AudioClip object.
        /// </returns>
        public AudioClip GetCurrentAmbient()
        {
            if (currentAmbient && currentAmbient.clip)
                return currentAmbient.clip;
            return null;
        }

        /// <summary>
        ///     Coroutine for handling the cross fade by going through the cross fade behaviours for fading in and fading out the ambient audio sources.
        /// </summary>
        ///
        /// <returns>
        ///     IEnumerator for the coroutine.
        /// </returns>
        private IEnumerator CrossFade()
        {
            var time = 0f;

            // Goes through the cross fade behaviours and uses the values to adjust the volume in the ambient sound sources.
            while (time < ambientSoundSceneSettings.CrossFadeDuration)
            {
                time += Time.deltaTime;
                // The input runs from 0 to 1 over the duration, and the out curve gets the
                // reverse. For example, with a duration of 2 s, at t=0.5 the in curve gets 0.25
                // and the out curve gets 0.75.
                nextAmbient.volume = ambientSoundSceneSettings.CrossFadeInBehaviour.Evaluate(Mathf.Lerp(0, 1, time / ambientSoundSceneSettings.CrossFadeDuration));
                currentAmbient.volume = ambientSoundSceneSettings.CrossFadeOutBehaviour.Evaluate(Mathf.Lerp(1, 0, time / ambientSoundSceneSettings.CrossFadeDuration));
                yield return null;
            }

            // Once the cross fade is finished we will set the volume of current ambient source to 1
            // and update its audio clip to the clip for the ambient sound that was just faded in.
            // Afterwards we will also stop the next ambient audio source and reset its clip and volume.
            currentAmbient.Stop();
            currentAmbient.clip = nextAmbient.clip;
            // Carries the playback position over so the new clip does not restart when the source
            // swaps.
            currentAmbient.time = nextAmbient.time;
            currentAmbient.volume = 1;
            
            if (currentAmbient.clip)
                currentAmbient.Play();

            nextAmbient.Stop();
            nextAmbient.volume = 0;
        }
    }
}
