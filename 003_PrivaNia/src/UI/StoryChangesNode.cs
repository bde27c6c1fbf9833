/*
 * One node of the story changes screen, switching between an empty state with an add button and a
 * filled state with a thumbnail and name plus edit and remove buttons. The three clicks are
 * forwarded as parameterless events, so a listener must know from its own subscription which node
 * fired. SetNodeData and SetAsEmpty set or clear the content and activate the matching state
 * object.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.UI
{
    /// <summary>
    /// A node of the story changes screen: empty, with a button to add what it stands for, or
    /// showing it with buttons to edit or remove it.
    /// </summary>
    public class StoryChangesNode : MonoBehaviour
    {
        [Header("Empty Node")]
        [SerializeField] private GameObject emptyState = null;
        [SerializeField] private Button addButton = null;

        [Header("Filled Node")]
        [SerializeField] private GameObject filledState = null;
        [SerializeField] private Image thumbnailImage = null;
        [SerializeField] private TMP_Text nameText = null;
        [SerializeField] private Button editButton = null;
        [SerializeField] private Button removeButton = null;

        public event Action OnAddSelected;
        public event Action OnEditSelected;
        public event Action OnRemoveSelected;

        /// <summary>
        /// Every button is used without a null check, so all three must be assigned.
        /// </summary>
        private void Awake()
        {
            addButton.onClick.AddListener(OnSelectAdd);
            editButton.onClick.AddListener(OnSelectEdit);
            removeButton.onClick.AddListener(OnSelectRemove);
        }

        private void OnDestroy()
        {
            addButton.onClick.RemoveListener(OnSelectAdd);
            editButton.onClick.RemoveListener(OnSelectEdit);
            removeButton.onClick.RemoveListener(OnSelectRemove);
        }

        private void OnSelectAdd()
        {
            OnAddSelected?.Invoke();
        }

        private void OnSelectEdit()
        {
            OnEditSelected?.Invoke();
        }

        private void OnSelectRemove()
        {
            OnRemoveSelected?.Invoke();
        }

        public void SetNodeData(Sprite thumbnail, string name)
        {
            thumbnailImage.sprite = thumbnail;
            nameText.text = name;

            emptyState.SetActive(false);
            filledState.SetActive(true);
        }

        public void SetAsEmpty()
        {
            // Clears what SetNodeData wrote, so the hidden filled state keeps no old thumbnail or
            // name.
            thumbnailImage.sprite = null;
            nameText.text = "";

            filledState.SetActive(false);
            emptyState.SetActive(true);
        }
    }
}
