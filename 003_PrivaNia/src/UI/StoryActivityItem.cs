/*
 * Menu item that shows either an empty create-new-story card or a preview of an existing story,
 * depending on whether its data is a StoryData. The edit button reports only when a story is set,
 * and the create button reports only when none is.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.UI
{
    public class StoryActivityItem : MenuItem
    {
        [Header("Main Panels")]
        [SerializeField]
        private GameObject createNewStoryPanel = null;

        [SerializeField]
        private GameObject storyPreviewPanel = null;

        [Header("Other Panels")]
        [SerializeField]
        private GameObject storyTitlePanel = null;

        [SerializeField]
        private GameObject incompleteTagPanel = null;

        [Header("Buttons")]
        [SerializeField]
        private Button editButton = null;

        [SerializeField]
        private Button createNewButton = null;

        private StoryData storyData;

        public event Action<StoryData> OnEditSelected;
        public event Action OnCreateNewSelected;

        private void Start()
        {
            editButton.onClick.AddListener(OnSelectEdit);
            createNewButton.onClick.AddListener(OnSelectCreateNew);
        }

        private void OnDestroy()
        {
            editButton.onClick.RemoveListener(OnSelectEdit);
            createNewButton.onClick.RemoveListener(OnSelectCreateNew);
        }

        private void OnSelectEdit()
        {
            if (storyData != null)
            {
                OnEditSelected?.Invoke(storyData);
            }
        }

        private void OnSelectCreateNew()
        {
            if (storyData == null)
            {
                OnCreateNewSelected?.Invoke();
            }
        }

        /// <summary>
        /// Data that is null or not a StoryData turns the item into the create-new card, and only
        /// actual stories are passed to the base class. The incomplete tag appears only for stories
        /// whose completed flag is false.
        /// </summary>
        public override void SetMenuItemData(IMenuItemData menuItemData)
        {
            storyData = menuItemData as StoryData;
            if (storyData != null)
            {
                base.SetMenuItemData(menuItemData);
            }

            createNewStoryPanel.SetActive(storyData == null);
            storyPreviewPanel.SetActive(storyData != null);
            storyTitlePanel.SetActive(storyData != null);
            incompleteTagPanel.SetActive(storyData != null && !storyData.completed);
        }
    }
}
