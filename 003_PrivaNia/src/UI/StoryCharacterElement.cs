/*
 * One character slot of a story, switching between an empty preview with an add button and a
 * character preview with name, thumbnail, optional full-body image, and edit and remove buttons.
 * Clicks are forwarded as events that pass the element itself, so one listener can serve several
 * slots and tell which was clicked. Awake, OnDestroy and the preview setters check the add, edit
 * and remove buttons and the full-body image before use, so a preview-only slot can leave them
 * unassigned. SetCharacterPreview and SetPreviewEmpty fill or clear the content and activate the
 * matching state.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.UI
{
    /// <summary>
    /// One character slot of a story: empty, with a button to add a character, or showing the
    /// character's name and pictures, with buttons to edit or remove it.
    /// </summary>
    public class StoryCharacterElement : MonoBehaviour
    {
        [Header("Empty Slot")]
        [SerializeField] private GameObject emptyPreview = null;
        [SerializeField] private Button addCharacterButton = null;

        [Header("Character Slot")]
        [SerializeField] private GameObject characterPreview = null;
        [SerializeField] private TMP_Text characterNameText = null;
        [SerializeField] private Image thumbnailImage = null;
        /// <summary>
        /// Optional: slots that show only the thumbnail leave it unassigned.
        /// </summary>
        [SerializeField] private Image fullBodyImage = null;
        [SerializeField] private Button editCharacterButton = null;
        [SerializeField] private Button removeCharacterButton = null;
        /// <summary>
        /// Held as a GameObject because this class only shows or hides it and attaches no listener.
        /// </summary>
        [SerializeField] private GameObject editSheetButton = null;

        /// <summary>
        /// Each event passes this element, so a listener subscribed to many slots can act on the
        /// one that was clicked.
        /// </summary>
        public event Action<StoryCharacterElement> OnAddCharacterSelected;
        public event Action<StoryCharacterElement> OnEditCharacterSelected;
        public event Action<StoryCharacterElement> OnRemoveCharacterSelected;

        private void Awake()
        {
            // Slots shown only as previews have no buttons.
            if (addCharacterButton) addCharacterButton.onClick.AddListener(OnSelectAddCharacter);
            if (editCharacterButton) editCharacterButton.onClick.AddListener(OnSelectEditCharacter);
            if (removeCharacterButton) removeCharacterButton.onClick.AddListener(OnSelectRemoveCharacter);
        }

        private void OnDestroy()
        {
            if (addCharacterButton) addCharacterButton.onClick.RemoveListener(OnSelectAddCharacter);
            if (editCharacterButton) editCharacterButton.onClick.RemoveListener(OnSelectEditCharacter);
            if (removeCharacterButton) removeCharacterButton.onClick.RemoveListener(OnSelectRemoveCharacter);
        }

        private void OnSelectAddCharacter()
        {
            OnAddCharacterSelected?.Invoke(this);
        }

        private void OnSelectEditCharacter()
        {
            OnEditCharacterSelected?.Invoke(this);
        }

        private void OnSelectRemoveCharacter()
        {
            OnRemoveCharacterSelected?.Invoke(this);
        }

        /// <summary>
        /// Fills the slot and shows the character preview. The full-body sprite is dropped when no
        /// full-body image is assigned.
        /// </summary>
        public void SetCharacterPreview(string characterName, BodyType bodyType, Sprite thumbnailSprite, Sprite fullBodySprite)
        {
            characterNameText.text = characterName;
            thumbnailImage.sprite = thumbnailSprite;
            if (fullBodyImage) fullBodyImage.sprite = fullBodySprite;

            emptyPreview.SetActive(false);
            characterPreview.SetActive(true);
        }

        public void SetPreviewEmpty()
        {
            // Clears the text and sprites so the hidden preview keeps no previous character.
            characterNameText.text = "";
            thumbnailImage.sprite = null;
            if (fullBodyImage) fullBodyImage.sprite = null;

            characterPreview.SetActive(false);
            emptyPreview.SetActive(true);
        }

        /// <summary>
        /// Unlike Awake and OnDestroy, this has no null check, so it needs editCharacterButton
        /// assigned.
        /// </summary>
        public void SetEditCharacterButtonActive(bool isActive)
        {
            editCharacterButton.gameObject.SetActive(isActive);
        }

        public void SetEditSheetButtonActive(bool isActive)
        {
            // Needs editSheetButton assigned; nothing here checks it.
            editSheetButton.SetActive(isActive);
        }
    }
}
