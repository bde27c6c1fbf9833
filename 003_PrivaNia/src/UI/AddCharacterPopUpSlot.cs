/*
 * Represents one character slot in the pop-up, showing either a filled panel with name, thumbnail
 * and actions or an empty panel with an add action. Each button click is re-raised as an event
 * carrying this slot, so the owner can tell slots apart without wiring each one separately.
 * HasCharacter and CharacterExpression hold the state the owner reads back, and SetCharacterData
 * and SetAsEmpty change that state and refresh the panels.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.UI
{
    public class AddCharacterPopUpSlot : MonoBehaviour
    {
        [Header("Main Panels")]
        [SerializeField]
        private GameObject characterAddedPanel = null;

        [SerializeField]
        private GameObject characterNotAddedPanel = null;

        [Header("UI References")]
        [SerializeField]
        private Image characterThumbnail = null;

        [SerializeField]
        private TMP_Text characterNameText = null;

        [SerializeField]
        private Button characterFaceButton = null;

        [SerializeField]
        private Button addNewButton = null;

        [SerializeField]
        private Button editCharacterButton = null;

        [SerializeField]
        private Button removeCharacterButton = null;

        [SerializeField]
        private Button changeExpressionButton = null;

        [SerializeField]
        private ToggleButton visibilityToggle = null;

        public CharacterExpression CharacterExpression { get; private set; }
        public bool HasCharacter { get; private set; }

        public event Action<AddCharacterPopUpSlot> OnAddCharacterSelected;
        public event Action<AddCharacterPopUpSlot> OnCharacterFaceSelected;
        public event Action<AddCharacterPopUpSlot> OnEditCharacterSelected;
        public event Action<AddCharacterPopUpSlot> OnRemoveCharacterSelected;
        public event Action<AddCharacterPopUpSlot> OnChangeExpressionSelected;
        public event Action<AddCharacterPopUpSlot, bool> OnVisibilityToggled;

        /// <summary>
        /// characterFaceButton is always subscribed and must be assigned; the other buttons and the
        /// toggle are optional and are skipped when unassigned. OnDestroy undoes the same
        /// subscriptions with the same checks.
        /// </summary>
        private void Awake()
        {
            characterFaceButton.onClick.AddListener(OnSelectCharacterFace);
            if (addNewButton != null)
            {
                addNewButton.onClick.AddListener(OnSelectAddCharacter);
            }

            if (editCharacterButton != null)
            {
                editCharacterButton.onClick.AddListener(OnSelectEditCharacter);
            }

            if (removeCharacterButton != null)
            {
                removeCharacterButton.onClick.AddListener(OnSelectRemoveCharacter);
            }

            if (changeExpressionButton != null)
            {
                changeExpressionButton.onClick.AddListener(OnSelectChangeExpression);
            }

            if (visibilityToggle != null)
            {
                visibilityToggle.OnToggled += OnToggleVisibility;
            }
        }

        private void OnDestroy()
        {
            characterFaceButton.onClick.RemoveListener(OnSelectCharacterFace);
            if (addNewButton != null)
            {
                addNewButton.onClick.RemoveListener(OnSelectAddCharacter);
            }

            if (editCharacterButton != null)
            {
                editCharacterButton.onClick.RemoveListener(OnSelectEditCharacter);
            }

            if (removeCharacterButton != null)
            {
                removeCharacterButton.onClick.RemoveListener(OnSelectRemoveCharacter);
            }

            if (changeExpressionButton != null)
            {
                changeExpressionButton.onClick.RemoveListener(OnSelectChangeExpression);
            }

            if (visibilityToggle != null)
            {
                visibilityToggle.OnToggled -= OnToggleVisibility;
            }
        }

        /// <summary>
        /// Exactly one of the two main panels is active at a time, chosen by HasCharacter.
        /// </summary>
        private void UpdateState()
        {
            characterAddedPanel.SetActive(HasCharacter);
            characterNotAddedPanel.SetActive(!HasCharacter);
        }

        private void OnSelectAddCharacter()
        {
            OnAddCharacterSelected?.Invoke(this);
        }

        private void OnSelectCharacterFace()
        {
            OnCharacterFaceSelected?.Invoke(this);
        }

        private void OnSelectEditCharacter()
        {
            OnEditCharacterSelected?.Invoke(this);
        }

        private void OnSelectRemoveCharacter()
        {
            OnRemoveCharacterSelected?.Invoke(this);
        }

        private void OnSelectChangeExpression()
        {
            OnChangeExpressionSelected?.Invoke(this);
        }

        private void OnToggleVisibility(bool isOn)
        {
            OnVisibilityToggled?.Invoke(this, isOn);
        }

        /// <summary>
        /// A null thumbnail keeps whatever sprite the image already shows. Visibility can only be
        /// switched off here, never on. The change-expression button is shown only for expressions
        /// other than None, which SetCharactersData assigns to abstract bodies.
        /// </summary>
        public void SetCharacterData(string characterName, Sprite thumbnailSprite, CharacterExpression expression, bool isVisible)
        {
            HasCharacter = true;
            CharacterExpression = expression;
            characterNameText.text = characterName;

            if (thumbnailSprite)
            {
                characterThumbnail.sprite = thumbnailSprite;
            }

            if (!isVisible)
            {
                TurnOffVisibility();
            }

            if (changeExpressionButton)
            {
                changeExpressionButton.gameObject.SetActive(CharacterExpression != CharacterExpression.None);
            }

            UpdateState();
        }

        /// <summary>
        /// Only flips the panels; name, thumbnail, expression and toggle keep their last values.
        /// </summary>
        public void SetAsEmpty()
        {
            HasCharacter = false;
            UpdateState();
        }

        public void SetRemoveAvailability(bool isAvailable)
        {
            removeCharacterButton.interactable = isAvailable;
        }

        /// <summary>
        /// Skipped for empty slots and for toggles that are already off, so this call can only turn
        /// the toggle off, never on.
        /// </summary>
        public void TurnOffVisibility()
        {
            // Trigger the toggle event to turn off anything that has to do with the visibility
            if (HasCharacter && visibilityToggle.IsOn)
            {
                visibilityToggle.ToggleState();
            }
        }
    }
}
