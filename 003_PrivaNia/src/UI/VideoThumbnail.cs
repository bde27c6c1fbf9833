/*
 * Selectable video entry holding a thumbnail image and a title. Clicking its button raises
 * OnSelected with this instance, so a list owner can tell entries apart.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using TMPro;

namespace PrivaNia.UI
{
    public class VideoThumbnail : MonoBehaviour
    {
        [SerializeField]
        private Image thumbnail = null;

        [SerializeField]
        private TMP_Text title = null;

        [SerializeField]
        private Button button = null;

        public event Action<VideoThumbnail> OnSelected;

        private void Awake()
        {
            button.onClick.AddListener(() =>
            {
                OnSelected?.Invoke(this);
            });
        }

        private void OnDestroy()
        {
            // The click handler is a lambda with no kept reference, so all listeners are cleared.
            button.onClick.RemoveAllListeners();
        }

        public void SetThumbnail(Sprite image)
        {
            thumbnail.sprite = image;
        }

        public void SetTitle(string text)
        {
            title.SetText(text);
        }

        public string GetTitle()
        {
            return title.text;
        }
    }
}
