/*
 * Pop-up that shows a stage's title, text and screenshot. Three setters write straight into the
 * serialized UI fields. The close button deactivates the pop-up's own game object, and the
 * listener added in Awake is removed in OnDestroy.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.UI
{
    /// <summary>
    /// Pop-up with a stage's title, text and screenshot; its close button hides it.
    /// </summary>
    public class StageDetailsPopUp : MonoBehaviour
    {
        [SerializeField] private TMP_Text titleText = null;
        [SerializeField] private TMP_Text storyText = null;
        [SerializeField] private Image storyPreview = null;
        [SerializeField] private Button closeButton = null;

        private void Awake()
        {
            closeButton.onClick.AddListener(Close);
        }

        private void OnDestroy()
        {
            closeButton.onClick.RemoveListener(Close);
        }

        private void Close()
        {
            // Only deactivates the pop-up. Content set earlier stays until the setters are called
            // again.
            gameObject.SetActive(false);
        }

        public void SetTitle(string title)
        {
            titleText.text = title;
        }

        public void SetStoryText(string text)
        {
            storyText.text = text;
        }

        public void SetStoryPreview(Sprite preview)
        {
            storyPreview.sprite = preview;
        }
    }
}
