/*
 * Plays sound effects through three child audio sources, one per mixer group, which are created on
 * wake. Interface clips overlap as one-shots, and in-game clips replace each other on a single
 * source. Spoken clips wait in a queue that one coroutine plays clip by clip. The coroutine handle
 * also serves as the running flag: queueing a clip starts a new coroutine only when the handle is
 * null, and the coroutine clears the handle when the queue is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace PrivaNia.Audio
{
    public class AudioSourceSFX : Common.SingletonMonoBehaviour<AudioSourceSFX>
    {
        [SerializeField] private AudioMixerGroup mixerGroupUI = null;
        [SerializeField] private AudioMixerGroup mixerGroupInGame = null;
        [SerializeField] private AudioMixerGroup mixerGroupLocutions = null;

        private AudioSource audioSourceUI = null;
        private AudioSource audioSourceInGame = null;
        private AudioSource audioSourceLocutions = null;

        private Queue<AudioClip> locutionQueue = new Queue<AudioClip>();

        private Coroutine locutionRoutine = null;

        /// <summary>
        /// The mixer groups are read only here, so later changes to the serialized fields do not
        /// reach the sources; parenting each source to this object gives it the same lifetime.
        /// </summary>
        protected override void OnAwake()
        {
            GameObject newObjUI = new GameObject("Audio Source UI");
            newObjUI.transform.SetParent(transform);
            audioSourceUI = newObjUI.AddComponent<AudioSource>();
            audioSourceUI.loop = false;
            audioSourceUI.playOnAwake = false;
            audioSourceUI.outputAudioMixerGroup = mixerGroupUI;

            GameObject newObjInGame = new GameObject("Audio Source InGame");
            newObjInGame.transform.SetParent(transform);
            audioSourceInGame = newObjInGame.AddComponent<AudioSource>();
            audioSourceInGame.loop = false;
            audioSourceInGame.playOnAwake = false;
            audioSourceInGame.outputAudioMixerGroup = mixerGroupInGame;

            GameObject newObjLocutions = new GameObject("Audio Source Locutions");
            newObjLocutions.transform.SetParent(transform);
            audioSourceLocutions = newObjLocutions.AddComponent<AudioSource>();
            audioSourceLocutions.loop = false;
            audioSourceLocutions.playOnAwake = false;
            audioSourceLocutions.outputAudioMixerGroup = mixerGroupLocutions;
        }

        public void PlaySFXUI(AudioClip clip)
        {
            // PlayOneShot lets several clips overlap on the same source without replacing its
            // assigned clip.
            audioSourceUI.PlayOneShot(clip);
        }

        public void PlaySFXInGame(AudioClip clip)
        {
            // Assigning the clip and calling Play cuts off whatever this source was still playing.
            audioSourceInGame.clip = clip;
            audioSourceInGame.Play();
        }

        public void PlaySFXLocutionQueue(AudioClip clip)
        {
            locutionQueue.Enqueue(clip);

            // A coroutine that is already running picks this clip up, because its loop checks the
            // queue count after each clip.
            if (locutionRoutine == null)
            {
                locutionRoutine = StartCoroutine(PlayLocutionQueue());
            }
        }

        public void ForceStopSFXLocutionQueue()
        {
            // Queued clips stay in the queue, and the clip already on the source keeps playing;
            // the next enqueue starts a new coroutine that plays the leftovers first.
            if (locutionRoutine != null)
            {
                StopCoroutine(locutionRoutine);
                locutionRoutine = null;
            }
        }

        private IEnumerator PlayLocutionQueue()
        {
            do
            {
                audioSourceLocutions.clip = locutionQueue.Dequeue();
                audioSourceLocutions.Play();

                // The wait lasts the clip's length in scaled time, so spoken clips play back to
                // back.
                yield return new WaitForSeconds(audioSourceLocutions.clip.length);

            } while (locutionQueue.Count > 0);

            // Clearing the handle here is what lets the next enqueue start a fresh coroutine.
            ForceStopSFXLocutionQueue();
        }
    }
}
