using PrivaNia.Common;
using UnityEngine;
using UnityEngine.Events;

namespace PrivaNia.Presentation
{
    /// <summary>
    /// Settings read by ErrorScreenView.ApplyData; errorOptions decides which buttons appear.
    /// </summary>
    [CreateAssetMenuAttribute(fileName = "Error Data", menuName = "ScriptableObjects/Inputs-Outputs/Generic/Error Data", order = 1)]
    public class ErrorData : ScriptableObject
    {
        public Sprite image;                  			// Sprite that shows the error
        public string title;                  			// Title to show on View
        [TextArea(3, 5)]
        public string description;          		// Description to show on View
        public ErrorOptions errorOptions; 				// Display options for the error buttons
        /// <summary>
        /// Delegate fields are not serialized by Unity; both actions are null unless assigned from
        /// code.
        /// </summary>
        public UnityAction positiveButtonAction;		// Action to perform when tapping on the positive button
        public UnityAction negativeButtonAction; 		// Tipically exits the process or goes back to the previous screen 

        /// <summary>
        /// The range only limits the inspector; values set from code are not clamped.
        /// </summary>
        [Range(12f, 36f)]
        public float descriptionFontSize = 21f;			// Size to apply to the description
        [ConditionalDraw(nameof(errorOptions), ComparisonType.Equals, DisablingType.ReadOnly, ErrorOptions.PositiveOnly, ErrorOptions.Both)]
        public string positiveButtonText = "Reintentar";
        [ConditionalDraw(nameof(errorOptions), ComparisonType.Equals, DisablingType.ReadOnly, ErrorOptions.NegativeOnly, ErrorOptions.Both)]
        public string negativeButtonText = "Volver";
    }
}
