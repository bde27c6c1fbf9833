using System;
using PrivaNia.UI;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia
{
    /// <summary>
    /// Maps up to colorToggles.Length colours onto toggles; toggles beyond the colour count are
    /// hidden.
    /// </summary>
    public class ColorSelector : MonoBehaviour
    {
        #region Variables

        [Header("UI References")]

        [SerializeField]
        private Toggle[] colorToggles = null;

        private Color[] standardColors = null;

        #endregion

        #region Events

        public event Action<Color> OnColorSelected;

        #endregion

        #region Properties

        /// <summary>
        /// Setting null throws in ValidateStandardColors, which reads Length.
        /// </summary>
        public Color[] StandardColors
        {
            set
            {
                standardColors = value;

                // Try to update toggles using the new values
                if (ValidateStandardColors())
                    UpdateToggles();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Return true if the value of the standard colors is valid
        /// </summary>
        private bool ValidateStandardColors()
        {
            // Example: 7 colours with 5 toggles fails, the array is cut to the first 5 colours,
            // and the toggles are refreshed inside this check.
            bool isValid = standardColors.Length <= colorToggles.Length;

            if (!isValid)
            {
                Debug.LogWarning("The number of standard colors must be less than or equal to the toggles set.", gameObject);
                Array.Resize(ref standardColors, colorToggles.Length);

                UpdateToggles();
            }

            // A false result still leaves the toggles updated, since the trimming branch already
            // called UpdateToggles.
            return isValid;
        }

        /// <summary>
        /// Update the toggles visibility and colors
        /// </summary>
        private void UpdateToggles()
        {
            // Listeners are rebuilt per toggle so each one reports only its own current colour.
            for (int toggleIndex = 0; toggleIndex < colorToggles.Length; toggleIndex++)
            {
                // Evaluate if there is a new color for that toggle
                bool isInitialized = toggleIndex < standardColors.Length;

                // Show or hide the toggle
                colorToggles[toggleIndex].gameObject.SetActive(isInitialized);

                // Check if there is an initialized color for that toggle and if add a new color
                if (isInitialized == true)
                {
                    // Store the current color in toggle locally
                    Color standardColor = standardColors[toggleIndex];

                    // Clear the current listeners
                    colorToggles[toggleIndex].onValueChanged.RemoveAllListeners();

                    // Reset their toggle
                    colorToggles[toggleIndex].isOn = false;

                    // Update the color
                    colorToggles[toggleIndex].targetGraphic.color = standardColors[toggleIndex];

                    // Refresh the listeners with the updated color values
                    colorToggles[toggleIndex].onValueChanged.AddListener((isOn) =>
                    {
                        // Only the toggle turning on reports a colour; turning off stays silent.
                        if (isOn)
                            OnColorSelected?.Invoke(standardColor);
                    });
                }
            }
        }

        /// <summary>
        /// Set some standard color as selected 
        /// </summary>
        /// <param name="color">The target color"></param>
        public void SetSelectedColor(Color color)
        {
            // Matching uses Color equality, so a colour not exactly in the array selects nothing.
            int colorIndex = Array.IndexOf(standardColors, color);

            if (colorIndex != -1)
                colorToggles[colorIndex].isOn = true;
        }

        #endregion
    }
}
