using System.Collections;
using UnityEngine;

namespace PrivaNia {
    /// <summary>
    /// Object that performs preview moves using a given element previewer in a way
    /// that can be used for selecting random elements
    ///
    /// Selection can be used as coroutine:
    /// public void Start() {
    ///     StartCoroutine(selector.SelectingRandomElement(targetMenu));
    /// }
    ///
    /// Or can be used within other coroutines:
    /// public IEnumerator Start() {
    ///     yield return new WaitForSeconds(1f);
    ///     yield return StartCoroutine(selector.SelectingRandomElement(targetMenu));
    /// }
    ///
    /// -MinSpins defines how many times an element previewer will move, at least.
    /// -MaxSpin defines how many times can an element previewer move, at most.
    /// -SpinningDuration: Time to finish the selection, in seconds.
    /// Final number of movements will determine the duration until the element is lost.
    /// If only one movement is performed, the previous element will not be selected.
    /// </summary>
    [System.Serializable]
    public class RandomElementPreviewerSelector {
        [SerializeField] [Range(1f, 2f)] private float spinningDuration = 1.5f;
        [SerializeField] [Range(0, 100)] private int minSpins = 1;
        [SerializeField] [Range(1, 100)] private int maxSpins = 2;
        
        /// <summary>
        /// Forces Loop on and disables navigation during the spin, then puts back the previous
        /// duration and Loop value. If the coroutine is stopped early, these are not restored.
        /// </summary>
        public IEnumerator SelectingRandomElement(ElementPreviewerMenu menu, System.Action onFinish = null) {
            var previousDisplacementDuration = menu.DisplacementDuration;
            var previousLoopValue = menu.Loop;
            // The move count scales with the number of items. The int Range excludes its upper
            // bound, so at most maxSpins * count - 1 moves are made. With no items it is 0 moves,
            // and averageTimePerSpin becomes infinite.
            var randomMoves = Random.Range(minSpins * menu.ItemsDataCount, maxSpins * menu.ItemsDataCount);
            var averageTimePerSpin = spinningDuration / randomMoves;
            // The delay per move eases from almost zero up to almost twice the average, so the
            // spin starts fast and slows down, with a total close to spinningDuration.
            var minTimePerSpin = averageTimePerSpin * 0.00001f;
            var maxTimePerSpin = averageTimePerSpin * 1.99999f;
            menu.Loop = true;
            menu.SetNavigationAvailable(false);
            for(var i = 0; i < randomMoves; i++) {
                // The frame time is subtracted to make up for the frame spent before the wait
                // starts. The result can be negative, which the carousel treats as an instant
                // snap.
                var waitTime = Mathf.SmoothStep(minTimePerSpin, maxTimePerSpin, i / (float)randomMoves) - Time.deltaTime;
                menu.DisplacementDuration = waitTime;
                menu.MoveSelection();
                yield return new WaitForSeconds(waitTime);
            }
            menu.DisplacementDuration = previousDisplacementDuration;
            menu.Loop = previousLoopValue;
            menu.SetNavigationAvailable(true);
            onFinish?.Invoke();
        }
    }
}
