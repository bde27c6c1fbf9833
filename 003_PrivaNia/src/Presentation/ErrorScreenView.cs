/*
 * Shows an error screen filled from an ErrorData asset. ApplyData works out from errorOptions
 * which of the two buttons appear. It sets the sprite, the title, and the description with its
 * font size. It wires the label and callback only for buttons that will be shown, then toggles
 * both buttons' visibility. The behaviour setters replace any earlier listener, so applying the
 * data again never stacks callbacks, and OnDestruction clears both buttons' listeners.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PrivaNia.Presentation
{
    public class ErrorScreenView : GenericView
    {
        [Header("Error Data")]
        [SerializeField] private ErrorData errorData = null;

        [Header("Error References")]
        [SerializeField] private Image image = null;						// Image that show the error
        [SerializeField] private TMP_Text titleField = null;					// Error title
        [SerializeField] private TMP_Text descriptionField = null;			// Error message
        [SerializeField] private Button positiveActionButton = null;		// Right button ("Reintentar") -> toggles error data
        [SerializeField] private TMP_Text positiveActionButtonText = null;
        [SerializeField] private Button negativeActionButton = null;		// Left button ("Volver") -> Uses this screen's view listeners
        [SerializeField] private TMP_Text negativeActionButtonText = null;

        protected override void ApplyData()
        {
            // Maps the option to two flags. PositiveOnly gives true/false, NegativeOnly false/true
            // and Both true/true. Any other value hides both buttons.
            bool hasPositiveButton = (errorData.errorOptions == ErrorOptions.PositiveOnly || errorData.errorOptions == ErrorOptions.Both);
            bool hasNegativeButton = (errorData.errorOptions == ErrorOptions.NegativeOnly || errorData.errorOptions == ErrorOptions.Both);

            // Updating data
            SetImage(errorData.image);
            SetTitle(errorData.title);
            SetDescription(errorData.description, errorData.descriptionFontSize);
            // A button that will be hidden is not rewired, so its previous listener and text stay
            // on it until it is shown and set again.
            if (hasPositiveButton)
            {
                SetPositiveActionButtonBehaviour(errorData.positiveButtonAction);
                SetPositiveActionButtonText(errorData.positiveButtonText);
            }
            if (hasNegativeButton)
            {
                SetNegativeActionButtonBehaviour(errorData.negativeButtonAction);
                SetNegativeActionButtonText(errorData.negativeButtonText);
            }

            // Toggling buttons
            positiveActionButton.gameObject.SetActive(hasPositiveButton);
            negativeActionButton.gameObject.SetActive(hasNegativeButton);
        }

        protected override void OnDestruction()
        {
            positiveActionButton.onClick.RemoveAllListeners();
            negativeActionButton.onClick.RemoveAllListeners();
        }

        public void SetImage(Sprite imageSprite)
        {
            image.sprite = imageSprite;
            // SetNativeSize resizes the Image to the sprite's pixel size, so the layout follows
            // each error sprite's dimensions.
            image.SetNativeSize();
        }

        public void SetTitle(string title)
        {
            titleField.SetText(title);
        }

        public void SetDescription(string text, float fontSize)
        {
            // The size comes from ErrorData, whose Inspector range is 12 to 36 with a default of
            // 21.
            descriptionField.fontSize = fontSize;
            descriptionField.SetText(text);
        }

        public void SetPositiveActionButtonText(string text)
        {
            positiveActionButtonText.SetText(text);
        }

        public void SetPositiveActionButtonBehaviour(UnityAction action)
        {
            // Removing the old listeners first means a repeated call replaces the callback instead
            // of adding a second one.
            positiveActionButton.onClick.RemoveAllListeners();
            positiveActionButton.onClick.AddListener(action);
        }

        public void SetNegativeActionButtonText(string text)
        {
            negativeActionButtonText.SetText(text);
        }

        public void SetNegativeActionButtonBehaviour(UnityAction action)
        {
            negativeActionButton.onClick.RemoveAllListeners();
            negativeActionButton.onClick.AddListener(action);
        }
    }
}
