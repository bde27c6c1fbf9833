/*
 * Shows words from a set of marker positions, one at a time, in a single floating popup. While the
 * controller is active, Update counts down a cooldown. Each time the cooldown expires, it picks a
 * random marker inside the main camera's view and calls ShowAt. ShowAt moves the popup there,
 * raises OnWordPopup and starts a rise-and-fade coroutine; a new ShowAt cuts the previous fade
 * short. Positions come from SetWordPositions, and with removeAfterShowing each marker is used
 * only once.
 */
using PrivaNia.Common;
using PrivaNia.DataHandling;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PrivaNia.ImmersiveStage
{
    public class WordPopupController : MonoBehaviour
    {
        [SerializeField] private WordPopup wordPopup = default;
        [SerializeField] private WordPopupData wordPopupData = default;
        [SerializeField] private bool removeAfterShowing = false;

        private List<WordPopupPosition> popupPositions = null;
        /// <summary>
        /// Seconds until the next spawn attempt. It starts at a full cooldown, so the first word
        /// appears after one cooldown of active time.
        /// </summary>
        private float wordSpawnCounter = 0;
        private Coroutine wordFadeRoutine = null;
        private bool isActive = false;

        public event Action<string> OnWordPopup;

        private void Start()
        {
            wordSpawnCounter = wordPopupData.wordSpawnCooldown;
        }

        private void Update()
        {
            if (popupPositions == null || popupPositions.Count == 0)
                return;

            WordSpawnRoutine();
        }

        public void SetWordPositions(Transform wordsParent)
        {
            popupPositions = new List<WordPopupPosition>(wordsParent.GetComponentsInChildren<WordPopupPosition>());
        }

        public void SetWordPositions(List<WordPopupPosition> positions)
        {
            // The list is stored, not copied, so removeAfterShowing removes markers from the
            // caller's own list.
            popupPositions = positions;
        }

        private void WordSpawnRoutine()
        {
            if (isActive)
            {
                wordSpawnCounter -= Time.deltaTime;
            }

            // The counter resets even when no marker is visible, so a miss waits a full cooldown
            // before the next try.
            if (wordSpawnCounter <= 0)
            {
                wordSpawnCounter = wordPopupData.wordSpawnCooldown;
                SpawnWordAtRandomVisiblePosition();
            }
        }

        private void SpawnWordAtRandomVisiblePosition()
        {
            List<WordPopupPosition> visiblePopupPositions = GetVisiblePopupPositions();
            if (visiblePopupPositions.Count == 0)
                return;
            int randomIndex = UnityEngine.Random.Range(0, visiblePopupPositions.Count);

            WordPopupPosition randomPosition = visiblePopupPositions[randomIndex];
            ShowAt(randomPosition.GetWord(), randomPosition.transform.position);
            if (removeAfterShowing)
            {
                // Once every marker has been removed, Update returns early and no more words
                // spawn.
                popupPositions.Remove(randomPosition);
            }
        }

        private List<WordPopupPosition> GetVisiblePopupPositions()
        {
            List<WordPopupPosition> visiblePopupPositions = new List<WordPopupPosition>();
            foreach (WordPopupPosition popupPosition in popupPositions)
            {
                Vector3 viewportPosition = Camera.main.WorldToViewportPoint(popupPosition.transform.position);
                // A marker counts as visible only when it is strictly inside the viewport on x and
                // y, so points on the edge are excluded.
                bool isVisible = viewportPosition.x > 0 && viewportPosition.x < 1 && viewportPosition.y > 0 && viewportPosition.y < 1;
                if (isVisible)
                    visiblePopupPositions.Add(popupPosition);
            }
            return visiblePopupPositions;
        }

        public void Activate()
        {
            isActive = true;
        }

        public void Deactivate()
        {
            isActive = false;
        }

        public bool IsActive()
        {
            return isActive;
        }

        public void ShowAt(string word, Vector3 worldPosition)
        {
            // There is only one popup object, so a running fade is stopped before the popup is
            // reused.
            if (wordFadeRoutine != null)
                StopCoroutine(wordFadeRoutine);

            wordPopup.gameObject.SetActive(true);
            wordPopup.SetText(word);
            wordPopup.transform.position = worldPosition;

            OnWordPopup?.Invoke(word);
            wordFadeRoutine = StartCoroutine(WordFadeRoutine(wordPopupData.wordVisibilityDuration));
        }

        public void ShowAt(string word, float x, float y, float z)
        {
            ShowAt(word, new Vector3(x, y, z));
        }

        private IEnumerator WordFadeRoutine(float duration)
        {
            wordPopup.MakeTransparent();
            float fadeInStep = 1 / wordPopupData.wordFadeInDuration;
            float fadeOutStep = 1 / wordPopupData.wordFadeOutDuration;
            // Both thresholds measure the time remaining. With duration 3, fade-in 0.5 and
            // fade-out 1, alpha rises at 2 per second while more than 2.5 s remain and falls at 1
            // per second during the last second.
            float fadeInEndTimestamp = duration - wordPopupData.wordFadeInDuration;
            float fadeOutBeginTimestamp = wordPopupData.wordFadeOutDuration;
            while (duration > 0)
            {
                duration -= Time.deltaTime;
                wordPopup.transform.Translate(Vector3.up * wordPopupData.wordUpwardsSpeed * Time.deltaTime);
                if (duration > fadeInEndTimestamp)
                {
                    wordPopup.AddAlpha(fadeInStep * Time.deltaTime);
                }
                if (duration < fadeOutBeginTimestamp)
                {
                    wordPopup.SubstractAlpha(fadeOutStep * Time.deltaTime);
                }
                yield return null;
            }
            wordPopup.gameObject.SetActive(false);
        }
    }
}
