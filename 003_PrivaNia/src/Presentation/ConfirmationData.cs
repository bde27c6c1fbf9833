using UnityEngine;
using UnityEngine.Events;

namespace PrivaNia.Presentation
{
    /// <summary>
    /// Texts and actions read by ConfirmationScreenView.ApplyData.
    /// </summary>
    [CreateAssetMenu(fileName = "Confirmation Data", menuName = "ScriptableObjects/Inputs-Outputs/Generic/Confirmation Data", order = 3)]
    public class ConfirmationData : ScriptableObject
    {
        public string title;					// Confirmation title
        [TextArea(3, 5)]
        public string description;				// Confirmation message
        /// <summary>
        /// Unity does not serialize delegate fields, so both actions are set from code at runtime
        /// and never saved in the asset.
        /// </summary>
        public UnityAction acceptAction;		// Action to perform when tapping on accept
        public UnityAction cancelAction;		// Action to perform when tapping on cancel
        public string acceptText;
        public string cancelText;
    }
}
