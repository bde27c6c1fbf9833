/*
 * Shows and hides a loading panel and its background together. StartLoading and FinishLoading are
 * coroutines that trigger both animations, then wait for the longer duration. For example, 0.3 and
 * 0.5 seconds wait 0.5, so a caller yielding on them resumes after both finish.
 */
using System.Collections;
using UnityEngine;

namespace PrivaNia.Presentation
{
    public class LoadingView : MonoBehaviour
    {
        [SerializeField] private AnimatedPanel loadingPanel = null;
        [SerializeField] private AnimatedPanel backgroundPanel = null;

        private void Awake()
        {
            // Both panels are initialized on wake, before any Show or Hide call can reach them.
            loadingPanel.Initialize();
            backgroundPanel.Initialize();
        }

        public IEnumerator StartLoading()
        {
            float duration = Mathf.Max(loadingPanel.ShowDuration, backgroundPanel.ShowDuration);

            loadingPanel.Show();
            backgroundPanel.Show();

            yield return new WaitForSeconds(duration);
        }

        public IEnumerator FinishLoading()
        {
            float duration = Mathf.Max(loadingPanel.HideDuration, backgroundPanel.HideDuration);

            loadingPanel.Hide();
            backgroundPanel.Hide();

            yield return new WaitForSeconds(duration);
        }

        public void SetLoadingActive(bool activate)
        {
            loadingPanel.gameObject.SetActive(activate);
            backgroundPanel.gameObject.SetActive(activate);
        }
    }
}
