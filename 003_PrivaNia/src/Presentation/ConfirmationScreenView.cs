/*
 * Fills a confirmation screen from a shared ConfirmationData asset. ApplyData copies the title,
 * message, both button labels and the accept and cancel callbacks into the referenced text fields
 * and buttons. Both behaviour setters clear a button's click listeners before adding the new
 * callback, so afterwards the button holds only that callback. OnDestruction clears both buttons
 * again when the view goes away. The public setters can also be called directly to change one part
 * after the data has been applied.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PrivaNia.Presentation
{
    public class ConfirmationScreenView : GenericView
    {
        [Header("Confirmation Data")]
        [SerializeField] private ConfirmationData confirmationData = null;

        [Header("Confirmation References")]
        [SerializeField] private TMP_Text titleField = null;			// Confirmation title
        [SerializeField] private TMP_Text descriptionField = null;			// Confirmation message
        [SerializeField] private Button acceptButton = null;				// Right button ("Yes")
        [SerializeField] private Button cancelButton = null;		// Left button ("No")
        [SerializeField] private TMP_Text acceptButtonText = null;
        [SerializeField] private TMP_Text cancelButtonText = null;

        private void Awake()
        {
            // Disable camera to avoid double cameras in the same scene
            SetCameraActive(false);
        }

        protected override void ApplyData()
        {
            // Updating data
            SetTitle(confirmationData.title);
            SetDescription(confirmationData.description);
            SetAcceptButtonBehaviour(confirmationData.acceptAction);
            SetAcceptButtonText(confirmationData.acceptText);
            SetCancelButtonBehaviour(confirmationData.cancelAction);
            SetCancelButtonText(confirmationData.cancelText);
        }

        protected override void OnDestruction()
        {
            // Dropping the callbacks means the buttons keep no reference to the actions once the
            // view is destroyed.
            acceptButton.onClick.RemoveAllListeners();
            cancelButton.onClick.RemoveAllListeners();
        }

        public void SetTitle(string title)
        {
            titleField.SetText(title);
        }

        public void SetDescription(string text)
        {
            descriptionField.SetText(text);
        }

        public void SetAcceptButtonText(string text)
        {
            acceptButtonText.text = text;
        }

        public void SetCancelButtonText(string text)
        {
            cancelButtonText.text = text;
        }

        public void SetAcceptButtonBehaviour(UnityAction action)
        {
            // Clearing first stops repeated ApplyData calls from stacking callbacks, so one tap
            // runs the action only once.
            acceptButton.onClick.RemoveAllListeners();
            acceptButton.onClick.AddListener(action);
        }

        public void SetCancelButtonBehaviour(UnityAction action)
        {
            cancelButton.onClick.RemoveAllListeners();
            cancelButton.onClick.AddListener(action);
        }
    }
}
